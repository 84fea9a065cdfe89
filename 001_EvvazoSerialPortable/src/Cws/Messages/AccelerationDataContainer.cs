/*
 * Holds AccelerationData items tagged SensorDataType.Acceleration, sized by FillField; enumerating
 * walks the array, so Items must be non-null.
 */
using System.Collections;
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(SensorDataType.Acceleration)]
    public class AccelerationDataContainer : IEnumerable
    {
        [Field(0, FieldLengthType = FieldLengthType.FillField)]
        public AccelerationData[] Items { get; set; }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }
}
