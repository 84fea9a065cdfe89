/*
 * Declares one acceleration sample for the binary parser: three float spread measures, a signed
 * short and an unsigned short, added to what SensorDataBase supplies.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    public class AccelerationData : SensorDataBase
    {
        [Field(0)] // float
        public float AccIqr { get; set; }

        [Field(1)] // float
        public float YzIqr { get; set; }

        [Field(2)] // float
        public float XyIqr { get; set; }

        [Field(3)] // short
        public short AvgZ { get; set; }

        [Field(4)] // unsigned short
        public ushort Delta2 { get; set; }
    }
}
