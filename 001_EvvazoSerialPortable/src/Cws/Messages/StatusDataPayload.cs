/*
 * Lays out a device status report: software and hardware versions, batch number, IEEE address and
 * revision, then optional calibration, status code, battery voltages, accelerometer and
 * temperature fields. Helper properties turn the raw revision and status bytes into a char and a
 * StatusCodes value. ToString renders a one-line summary that grows with the optional fields
 * present, and GetHashCode mixes the identity and calibration fields.
 */
using System;
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[ParsableClass]
	[Implements(CwsCommand.StatusData)]
	public class StatusDataPayload
	{
		[Field(0)]
		public byte MajorSoftwareVersion { get; set; }

		[Field(1)]
		public byte MinorSoftwareVersion { get; set; }

		[Field(2)]
		public byte MajorHardwareVersion { get; set; }

		[Field(3)]
		public byte MinorHardwareVersion { get; set; }

		[Field(4, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 8)]
		public byte[] BatchNr { get; set; }

		[Field(5)]
		public ulong IeeeAddress { get; set; }

		[Field(6)]
		public byte? HardwareRevision { get; set; }

		/// <summary>
		/// Maps a missing revision and 0xFF both to '\0'. Any other byte becomes that character
		/// code, so 0x41 gives 'A'.
		/// </summary>
		public char HardwareRevisionAsChar
		{
			get
			{
				if (!this.HardwareRevision.HasValue || this.HardwareRevision.Value == 0xFF)
				{
					return '\0';
				}

				return (char)this.HardwareRevision.Value;
			}
		}

		[Field(7, Optional = true, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 3)]
		public sbyte[] ChipCalibration { get; set; }

		[Field(8, Optional = true, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 3)]
		public sbyte[] ManualCalibration { get; set; }

		[Field(9, Optional = true)]
		public byte? StatusCodeByte { get; set; }

		/// <summary>
		/// Casts the raw byte to StatusCodes, or returns null when the byte is absent, so callers
		/// can test HasValue first.
		/// </summary>
		public StatusCodes? StatusCode
		{
			get
			{
				if (!this.StatusCodeByte.HasValue)
				{
					return null;
				}

				return (StatusCodes)this.StatusCodeByte;
			}
		}

		[Field(10, Optional = true)]
		public ushort? BatteryVoltageMillivolt { get; set; }

		[Field(11, Optional = true)]
		public ushort? BatteryVoltageScanMillivolt { get; set; }

		[Field(12, Optional = true, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 3)]
		public sbyte[] AccelerometerValue { get; set; }

		/// <summary>
		/// Last measured temperature in 1/100C
		/// </summary>
		[Field(13, Optional = true, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 2)]
		public UInt16[] Temperature { get; set; }

		/// <summary>
		/// Uses the lifted nullable &amp; and ==. A null StatusCode makes the comparison false, so
		/// a payload without a status byte yields false.
		/// </summary>
		public bool IsNotAssociated => ((this.StatusCode & StatusCodes.NotAssociated) == StatusCodes.NotAssociated);

		public override string ToString()
		{
			string text = string.Format("{0} mac:{1:X16}, sw:{2}.{3}, hw:{4}.{5}{6}", GetType().Name, this.IeeeAddress, this.MajorSoftwareVersion, this.MinorSoftwareVersion,
				this.MajorHardwareVersion, this.MinorHardwareVersion, this.HardwareRevisionAsChar);

			// Appends calibration only when both three-element arrays are present.
			if (this.ManualCalibration != null && this.ChipCalibration != null)
			{
				text += string.Format(", chip calibration:{0},{1},{2}, manual calibration: {3},{4},{5}",
					this.ChipCalibration[0], this.ChipCalibration[1], this.ChipCalibration[2],
					this.ManualCalibration[0], this.ManualCalibration[1], this.ManualCalibration[2]);
			}

			// Shows voltages in volts with three decimals, so 3012 prints as 3.012. A null voltage
			// divides to null and prints empty.
			if (this.StatusCode.HasValue)
			{
				// AccelerometerValue and Temperature are shown only when present.
				text += string.Format(", code: 0x{0:X}, V: {1:F3} Vscan: {2:F3}", this.StatusCode, (this.BatteryVoltageMillivolt / 1000.0), (this.BatteryVoltageScanMillivolt / 1000.0));
				if (this.AccelerometerValue != null)
				{
					text += string.Format(", Acc: {0},{1},{2}",
						this.AccelerometerValue[0], this.AccelerometerValue[1], this.AccelerometerValue[2]);
				}
				if (this.Temperature != null)
				{
					// Divides each of the two readings by 100, so 2150 prints as 21.50.
					text += string.Format(", T1: {0:F2}, T2:{1:F2}",
						this.Temperature[0] / 100.0, this.Temperature[1] / 100.0);
				}
			}

			return text;
		}

		/// <inheritdoc />
		public override int GetHashCode()
		{
			// Multiplies by 397 and XORs in each field in turn; unchecked lets the products wrap
			// on overflow. Arrays contribute their reference-based hash, not their contents.
			// Fields from StatusCodeByte onward are left out.
			unchecked
			{
				var hashCode = this.MajorSoftwareVersion.GetHashCode();
				hashCode = (hashCode * 397) ^ this.MinorSoftwareVersion.GetHashCode();
				hashCode = (hashCode * 397) ^ this.MajorHardwareVersion.GetHashCode();
				hashCode = (hashCode * 397) ^ this.MinorHardwareVersion.GetHashCode();
				hashCode = (hashCode * 397) ^ (this.BatchNr != null ? this.BatchNr.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ this.IeeeAddress.GetHashCode();
				hashCode = (hashCode * 397) ^ this.HardwareRevision.GetHashCode();
				hashCode = (hashCode * 397) ^ (this.ChipCalibration != null ? this.ChipCalibration.GetHashCode() : 0);
				hashCode = (hashCode * 397) ^ (this.ManualCalibration != null ? this.ManualCalibration.GetHashCode() : 0);
				return hashCode;
			}
		}
	}
}
