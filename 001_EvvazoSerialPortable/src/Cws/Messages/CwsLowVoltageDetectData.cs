using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(CwsDiagnosticMessageType.LowVoltageDetect)]
    public class CwsLowVoltageDetectData
    {
        [Field(0)]
        public ushort LowVoltageDetectCount { get; set; }

        [Field(1)]
        public byte VoltageByte { get; set; }

        [Field(2, Optional = true)]
        public ushort? TimeLsw { get; set; } = null;

        [Field(3, Optional = true)]
        public ushort? TimeMsw { get; set; } = null;

        /// <summary>
        /// Combines the high and low words. The result is null if either word is missing.
        /// </summary>
        public uint? Timestamp => TimeMsw != null ? ((uint)TimeMsw << 16) + TimeLsw : null;

        /// <summary>
        /// Battery voltage, in millivolts.
        /// </summary>
        [Field(4, Optional = true)]
        public ushort? VBatteryShort { get; set; }

        /// <summary>
        /// Prefers the explicit millivolt field. Otherwise it scales the byte, e.g. 198 × 1000 / 60
        /// = 3300 mV.
        /// </summary>
        public ushort VoltageMillivolt => (VBatteryShort != null) ? (ushort)VBatteryShort : (ushort)(VoltageByte * 1000.0 / 60.0);

        /// <summary>
        /// Battery voltage unloaded (i.e. before a radio transmission), in millivolts
        /// </summary>
        [Field(5, Optional = true)]
        public ushort? VBatteryUnloaded { get; set; }

        /// <summary>
        /// Battery voltage during radio Tx, in millivolts
        /// </summary>
        [Field(6, Optional = true)]
        public ushort? VBatteryTx { get; set; }

        /// <summary>
        /// Battery voltage during the antenna scan, in millivolts
        /// </summary>
        [Field(7, Optional = true)]
        public ushort? VBatteryScan { get; set; }

        /// <summary>
        /// Temperature of the board at sleep exit time, in hundreds of a degree C
        /// </summary>
        [Field(8, Optional = true)]
        public ushort? Temperature { get; set; }

        /// <summary>
        /// Absent optional values are null after division and print as empty text.
        /// </summary>
        public override string ToString() =>
            $"time:{Timestamp}, count:{LowVoltageDetectCount}, V:{VoltageMillivolt / 1000.0:F3}, vUnloaded:{VBatteryUnloaded / 1000.0:F3}, vTx{VBatteryTx / 1000.0:F3}, vScan:{VBatteryScan / 1000.0:F3}, T:{Temperature / 100.0:F2}";
    }
}
