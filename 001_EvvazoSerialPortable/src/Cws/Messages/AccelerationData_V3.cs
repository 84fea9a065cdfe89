/*
 * Carries six undecoded bytes per sample, 48 bits, exactly what AccelerometerDataV3Encoding01
 * reads.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    public class AccelerationData_V3
    {
        [Field(0, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 6)]
        public byte[] Params { get; set; }
    }
}
