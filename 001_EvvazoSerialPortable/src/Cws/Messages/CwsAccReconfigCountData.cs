/*
 * Diagnostic payload for CwsDiagnosticMessageType.AccReconfigure: a required reconfiguration
 * count, then optional status bytes and a split 32-bit time, which stay null when absent.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(CwsDiagnosticMessageType.AccReconfigure)]
    public class CwsAccReconfigCountData
    {
        [Field(0)]
        public ushort ReconfigurationCount { get; set; } 

        [Field(1, Optional = true)]
        public byte? AccFifoStatus { get; set; }

        [Field(2, Optional = true)]
        public byte? AccIntStatus { get; set; }

        [Field(3, Optional = true)]
        public byte? McuIntStatus { get; set; }

        [Field(4, Optional = true)]
        public ushort? TimeLsw { get; set; } = null;

        [Field(5, Optional = true)]
        public ushort? TimeMsw { get; set; } = null;

        /// <summary>
        /// E.g. Msw 0x0001 and Lsw 0x0002 give 65538; lifted addition makes the result null when
        /// either half is missing.
        /// </summary>
        public uint? Timestamp => TimeMsw != null ? ((uint)TimeMsw << 16) + TimeLsw : null;

        /// <summary>
        /// Absent status bytes print as N/A, present ones as two hex digits.
        /// </summary>
        public override string ToString() =>
            $"Reconfiguration count:{ReconfigurationCount}, fifo:{(AccFifoStatus != null ? $"0x{AccFifoStatus.Value:X2}" : "N/A")}, acc int:{(AccIntStatus != null ? $"0x{AccIntStatus.Value:X2}" : "N/A")}, mcu int:{(McuIntStatus != null ? $"0x{McuIntStatus.Value:X2}" : "N/A")} time:{Timestamp}";
    }
}
