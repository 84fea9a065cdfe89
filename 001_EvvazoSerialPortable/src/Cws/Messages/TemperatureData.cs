/*
 * One temperature sample made of three signed 16-bit readings in field order, on top of
 * SensorDataBase.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    public class TemperatureData : SensorDataBase
    {
        [Field(0)]
        public short InnerTemperature { get; set; }

        [Field(1)]
        public short OuterTemperature { get; set; }

        [Field(2)]
        public short OutsideTemperature { get; set; }
    }
}
