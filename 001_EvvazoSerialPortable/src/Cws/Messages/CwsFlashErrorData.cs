/*
 * Flash error diagnostic holding the flash command type and an RTC count.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(CwsDiagnosticMessageType.FlashError)]
    public class CwsFlashErrorData
    {
        [Field(0)]
        public FlashCommandType CmdType { get; set; }

        [Field(1)]
        public uint RtcCount { get; set; }

        /// <summary>
        /// Enum.GetName returns null for an undefined value, which prints as empty text.
        /// </summary>
        public override string ToString() => 
            $"command:{System.Enum.GetName(typeof(FlashCommandType), CmdType)}, rtc:{RtcCount}";
    }
}
