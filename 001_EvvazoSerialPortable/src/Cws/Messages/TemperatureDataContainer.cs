/*
 * The payload type for SensorDataType.Temperature, an array of TemperatureData records.
 * Enumerating it walks Items, so Items must be set.
 */
using System.Collections;
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass, Implements(SensorDataType.Temperature)]
    public class TemperatureDataContainer : IEnumerable
    {
        [Field(0, FieldLengthType = FieldLengthType.FillField)]
        public TemperatureData[] Items { get; set; }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }
}
