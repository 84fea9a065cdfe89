/*
 * Tx timeout diagnostic: which CwsCommand timed out, a timeout byte, the TxState, and an optional
 * time split into two 16-bit halves.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(CwsDiagnosticMessageType.TxMessageTimeout)]
    public class CwsTxMessageTimeoutData
    {
        [Field(0)]
        public CwsCommand CwsCommandType { get; set; }

        [Field(1)]
        public byte Timeout { get; set; }

        [Field(2)]
        public TxState TxState { get; set; }

        [Field(3, Optional = true)]
        public ushort? TimeLsw { get; set; } = null;

        [Field(4, Optional = true)]
        public ushort? TimeMsw { get; set; } = null;

        /// <summary>
        /// Msw fills the high half and Lsw the low half; the result is null unless both halves were
        /// read.
        /// </summary>
        public uint? Timestamp => TimeMsw != null ? ((uint)TimeMsw << 16) + TimeLsw : null;

        /// <summary>
        /// Undefined enum values print as empty text.
        /// </summary>
        public override string ToString() =>
            $"command:{System.Enum.GetName(typeof(CwsCommand), CwsCommandType)}, timeout:{Timeout}, txState:{System.Enum.GetName(typeof(TxState), TxState)}, time:{Timestamp}";
    }
}
