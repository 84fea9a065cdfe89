/*
 * Aggregate payload tagged SensorDataType.AggregateData: two temperature samples and fifteen
 * acceleration samples, both declared with fixed lengths; FirstTimestamp comes from the first
 * acceleration sample.
 */
using System.Collections;
using System.Linq;
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(SensorDataType.AggregateData)]
    public class AggregateDataContainer : IEnumerable, IAggregateDataContainer
    {
        [Field(0, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 2)]
        public TemperatureData_V2[] TemperatureItems { get; set; }

        [Field(1, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 15)]
        public AccelerationData_V2[] Items { get; set; }

        /// <summary>
        /// First() throws InvalidOperationException when Items is empty.
        /// </summary>
        public uint FirstTimestamp => this.Items.First().Timestamp;

        public IEnumerator GetEnumerator() => Items.GetEnumerator();
    }
}
