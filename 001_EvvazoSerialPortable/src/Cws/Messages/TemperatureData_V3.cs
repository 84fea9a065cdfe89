/*
 * Two single-byte temperature readings, inner then outer, used in pairs by
 * AggregateDataContainer_V3.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    public class TemperatureData_V3
    {
        [Field(0)]
        public byte InnerTemperature { get; set; }

        [Field(1)]
        public byte OuterTemperature { get; set; }
    }
}
