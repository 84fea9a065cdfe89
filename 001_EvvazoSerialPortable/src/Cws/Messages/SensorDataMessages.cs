/*
 * Decodes delta-compressed sample streams bit by bit and lays out the sensor data payloads, where
 * a DataType field selects the container that follows it. RawDataDecompressor keeps its read
 * position between calls. GetValue must therefore be called in stream order, with the same
 * lastValue variable passed each time.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	public class RawDataDecompressor
	{
		private int byteIndex = 0;
		private int bitIndex = 7;
		/// <summary>
		/// Holds extra width added to every code: nBits 12 gives 4, and nBits of 8 or less leaves
		/// it 0.
		/// </summary>
		private int sup;
		private byte[] buffer;

		public RawDataDecompressor(int nBits, byte[] data)
		{
			if (nBits > 8)
			{
				this.sup = nBits - 8;
			}

			this.buffer = data;
		}

		public int GetValue(ref int lastValue)
		{
			int nBits, value, returnValue;

			// A leading 1 selects a short delta of 2+sup bits, sign-extended when its top bit is
			// set. With sup 0, bits 1 11 read 3, which becomes -1 and turns lastValue 100 into 99.
			if (this.ReadBit() == 1)
			{
				nBits = 2 + this.sup;
				value = this.ReadBits(nBits);
				if ((value >> (nBits - 1)) == 1)
				{
					value |= ~((1 << nBits) - 1);
				}

				returnValue = lastValue + value;
			}
			else
			{
				int code = this.ReadBits(2);
				// Code 0 reads an absolute signed value of 8+sup bits that replaces lastValue
				// instead of adding to it.
				if (code == 0)
				{
					nBits = 8 + this.sup;
					value = this.ReadBits(nBits);
					if ((value >> (nBits - 1)) == 1)
					{
						value |= ~((1 << nBits) - 1);
					}

					returnValue = value;
				}
				else
				{
					// Codes 1, 2 and 3 read 4, 3 and 2 bits plus sup. Here a clear top bit marks a
					// negative delta, so code 1 with bits 0011 gives 3 | ~15 = -13.
					nBits = 5 - code + this.sup;
					value = this.ReadBits(nBits);
					if ((value >> (nBits - 1)) == 0)
					{
						value |= ~((1 << nBits) - 1);
					}

					returnValue = lastValue + value;
				}
			}

			// Writes the result back through the ref parameter so the next call takes its delta
			// from it.
			lastValue = returnValue;
			
			return returnValue;
		}

		int ReadBits(int nBits)
		{
			int result = 0;
			for (int i = 0; i < nBits; i++)
			{
				result <<= 1;
				result += this.ReadBit();
			}

			return result;
		}

		/// <summary>
		/// Reads bits most significant first, from bit 7 down, then moves to the next byte.
		/// </summary>
		int ReadBit()
		{
			int bit = (this.buffer[this.byteIndex] >> this.bitIndex) & 1;
			this.bitIndex--;
			if (this.bitIndex < 0)
			{
				this.bitIndex = 7;
				this.byteIndex++;
			}

			return bit;
		}
	}

	[ParsableClass]
	public abstract class SensorDataBase
	{
		[Field(0)]
		public uint Timestamp { get; set; }
	}

	[ParsableClass]
	[Implements(CwsCommand.SensorData)]
	public class SensorDataPayload
	{
		[Field(0)]
		public SensorDataType DataType { get; set; }

		/// <summary>
		/// TypeFieldSelector names DataType, which sits at the lower Field index.
		/// </summary>
		[Field(1, TypeFieldSelector = "DataType")]
		public IAggregateDataContainer DataContainer { get; set; }

		/// <summary>
		/// Show summary of data for debugging purposes
		/// </summary>
		public override string ToString()
		{
			return $"{this.GetType().Name} {this.DataType}";
		}
	}

	[ParsableClass]
	[Implements(CwsCommand.SensorData_V2)]
	public class SensorDataPayload_V2
	{
		[Field(0)]
		public SensorDataType DataType { get; set; }

		[Field(1)]
		public ushort parentAddress { get; set; }

		[Field(2)]
		public ulong IeeeAddress { get; set; }

		[Field(3, TypeFieldSelector = "DataType")]
		public IAggregateDataContainer DataContainer { get; set; }

		[Field(4)]
		public ushort? Dummy1 { get; set; }

		[Field(5)]
		public ushort? Dummy2 { get; set; }

		/// <summary>
		/// Show summary of data for debugging purposes
		/// </summary>
		public override string ToString()
		{
			return $"{this.GetType().Name} {this.DataType} parent:{this.parentAddress:X4} mac:{this.IeeeAddress:X16} time:{this.DataContainer.FirstTimestamp}";
		}
	}
}
