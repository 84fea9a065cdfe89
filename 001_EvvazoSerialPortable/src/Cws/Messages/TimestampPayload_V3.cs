using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    /// <summary>
    /// The Timestamp_V3 payload adds the loaded battery voltage in millivolts after the timestamp.
    /// The fields after that are nullable and marked Optional, covering the link quality, further
    /// battery readings, a temperature and the last scan's link quality.
    /// </summary>
    [ParsableClass, Implements(CwsCommand.Timestamp_V3)]
    public class TimestampPayload_V3
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public ushort ParentAddress { get; set; }
        [Field(1)]
        public ulong IeeeAddress { get; set; }
        [Field(2)]
        public uint Timestamp { get; set; }
        [Field(3)]
        public ushort VBatteryMillivolt { get; set; }
        [Field(4, Optional = true)]
        public byte? LqiAtParent { get; set; }
        [Field(5, Optional = true)]
        public ushort? VBatteryUnloadedMillivolt { get; set; }
        [Field(6, Optional = true)]
        public ushort? VBatteryAfterSentMillivolt { get; set; }
        [Field(7, Optional = true)]
        public ushort? Temperature { get; set; }
        [Field(8, Optional = true)]
        public ushort? VBatteryDuringScanMillivolt { get; set; }
        [Field(9, Optional = true)]
        public byte? LqiLastScan { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser
        public override string ToString()
        {
            // Millivolts are divided by 1000.0 and temperature by 100.0, so 3275 prints as 3.275
            // and 2150 as 21.50. A null optional value stays null through the division and prints
            // as empty text.
            return $"{GetType().Name} parent:{ParentAddress:X4}, lqi:{LqiAtParent}, V:{VBatteryMillivolt / 1000.0:F3}, " +
                $"Vunl:{VBatteryUnloadedMillivolt / 1000.0:F3} Vsent:{VBatteryAfterSentMillivolt / 1000.0:F3} Vscan:" +
                $" {VBatteryDuringScanMillivolt / 1000.0:F3} Temp:{Temperature / 100.0:F2} scanLQI:{LqiLastScan}";
        }
    }
}
