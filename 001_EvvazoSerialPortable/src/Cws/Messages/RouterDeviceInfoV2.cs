/*
 * Extended router identity: like RouterDeviceInfo, but it adds a hardware major.minor version and
 * a trailing nullable revision byte shown as a character.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(CwsCommand.RouterDeviceInfoV2)]
    public class RouterDeviceInfoV2 : ReceiverMessageBase
    {
        [Field(0)]
        public byte MajorSoftwareVersion { get; set; }

        [Field(1)]
        public byte MinorSoftwareVersion { get; set; }

        [Field(2)]
        public byte MajorHardwareVersion { get; set; }

        [Field(3)]
        public byte MinorHardwareVersion { get; set; }

        [Field(4)]
        public ulong IeeeAddress { get; set; }

        [Field(5, FieldLengthType = FieldLengthType.ZeroTerminated)]
        public string CompileDate { get; set; }

        [Field(6, FieldLengthType = FieldLengthType.ZeroTerminated)]
        public string CompileTime { get; set; }

        [Field(7)]
        public byte? HardwareRevision { get; set; }

        /// <summary>
        /// The byte casts to its character, e.g. 65 gives 'A'; null gives the NUL character.
        /// </summary>
        public char HardwareRevisionAsChar => HardwareRevision != null ? (char)HardwareRevision : '\0';

        /// <summary>
        /// The revision character is appended right after the minor hardware version, e.g. hw:2.1A;
        /// with no revision a NUL character is embedded.
        /// </summary>
        public override string ToString()
            => $"{GetType().Name} mac:{IeeeAddress:X16}, sw:{MajorSoftwareVersion}.{MinorSoftwareVersion}, hw:{MajorHardwareVersion}.{MinorHardwareVersion}{HardwareRevisionAsChar}, compile date:{CompileDate} {CompileTime}";
    }
}
