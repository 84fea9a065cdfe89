/*
 * Compact two-byte acceleration sample on SensorDataBase; field 0 is Value2 and field 1 is Value1.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    public class AccelerationData_V2 : SensorDataBase
    {
        [Field(0)]
        public byte Value2 { get; set; }

        [Field(1)]
        public byte Value1 { get; set; }
    }
}
