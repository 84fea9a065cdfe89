using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    /// <summary>
    /// CWS command poll fail diagnostics message
    /// </summary>
    [ParsableClass]
    [Implements(CwsDiagnosticMessageType.CommandPollFail)]
    public class CwsCommandPollFail
    {
        /// <summary>
        /// RTC time
        /// </summary>
        [Field(0)]
        public uint Timestamp { get; set; }

        /// <summary>
        /// The number of consecutive failed attempts to poll
        /// </summary>
        [Field(1)]
        public byte Count { get; set; }

        /// <summary>
        /// Count is the run of consecutive failures, not a total.
        /// </summary>
        public override string ToString() =>
            $"time:{Timestamp}, count:{Count}";
    }
}
