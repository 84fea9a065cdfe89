/*
 * Describes the layout of a raw accelerometer payload tied to CwsCommand.DevRawAcceleromentData,
 * and rebuilds its 3-byte timestamp into an integer.
 */
using System;
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[ParsableClass]
	[Implements(CwsCommand.DevRawAcceleromentData)]
	public class DevRawAccDataPayload
	{
		[Field(0)]
		public ulong IeeeAddress { get; set; }

		[Field(1, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 3)]
		public byte[] TimestampBytes { get; set; }

		/// <summary>
		/// Reads TimestampBytes as a big-endian 24-bit value. Bytes 01 02 03 give 0x010203, which
		/// is 66051, so the result never exceeds 0xFFFFFF.
		/// </summary>
		public UInt32 Timestamp
		{
			get { return (UInt32)(this.TimestampBytes[0] << 16) + (UInt32)(this.TimestampBytes[1] << 8) + this.TimestampBytes[2]; }
		}

		[Field(2)]
		public byte PacketNumber { get; set; }

		[Field(3)]
		public byte NSamples { get; set; }

		[Field(4, FieldLengthType = FieldLengthType.FillField)]
		public byte[] Data { get; set; }
	}
}
