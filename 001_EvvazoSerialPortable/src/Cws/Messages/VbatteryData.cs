/*
 * A battery report made of software major and minor version bytes followed by an unsigned 16-bit
 * Vbatt value.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    public class VbatteryData
    {
        [Field(0)]
        public byte MajorSoftwareVersion { get; set; }

        [Field(1)]
        public byte MinorSoftwareVersion { get; set; }

        [Field(2)]
        public ushort Vbatt { get; set; }
    }
}
