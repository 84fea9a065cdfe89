/*
 * Router identity message: a major.minor software version, the 64-bit IEEE address, and compile
 * date and time strings, each read as zero-terminated text.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(CwsCommand.RouterDeviceInfo)]
    public class RouterDeviceInfo : ReceiverMessageBase
    {
        [Field(0)]
        public byte MajorSoftwareVersion { get; set; }

        [Field(1)]
        public byte MinorSoftwareVersion { get; set; }

        [Field(2)]
        public ulong IeeeAddress { get; set; }

        [Field(3, FieldLengthType = FieldLengthType.ZeroTerminated)]
        public string CompileDate { get; set; }

        [Field(4, FieldLengthType = FieldLengthType.ZeroTerminated)]
        public string CompileTime { get; set; }

        /// <summary>
        /// The MAC prints as sixteen uppercase hex digits and the version as major.minor.
        /// </summary>
        public override string ToString() 
            => $"{GetType().Name} mac:{IeeeAddress:X16}, sw:{MajorSoftwareVersion}.{MinorSoftwareVersion}, compile date:{CompileDate} {CompileTime}";
    }
}
