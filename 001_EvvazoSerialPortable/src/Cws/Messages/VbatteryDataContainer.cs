/*
 * The payload type for SensorDataType.Vbattery, an array of VbatteryData records. Enumerating it
 * walks Items, so Items must be set.
 */
using System.Collections;
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass, Implements(SensorDataType.Vbattery)]
    public class VbatteryDataContainer : IEnumerable
    {
        [Field(0, FieldLengthType = FieldLengthType.FillField)]
        public VbatteryData[] Items { get; set; }

        public IEnumerator GetEnumerator()
        {
            return Items.GetEnumerator();
        }
    }
}
