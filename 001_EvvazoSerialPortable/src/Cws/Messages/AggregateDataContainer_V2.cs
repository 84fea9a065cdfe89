/*
 * Same layout as AggregateDataContainer plus a trailing uint EncodedGCount, tagged
 * SensorDataType.AggregateData_V2.
 */
using System.Collections;
using System.Linq;
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(SensorDataType.AggregateData_V2)]
    public class AggregateDataContainer_V2 : IEnumerable, IAggregateDataContainer
    {
        [Field(0, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 2)]
        public TemperatureData_V2[] TemperatureItems { get; set; }

        [Field(1, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 15)]
        public AccelerationData_V2[] Items { get; set; }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();

        [Field(2)]
        public uint EncodedGCount { get; set; }

        /// <summary>
        /// Keeps only the low 28 bits of the first sample's Timestamp, e.g. 0x30000010 gives 0x10;
        /// throws when Items is empty.
        /// </summary>
        public uint FirstTimestamp => this.Items.First().Timestamp & 0x0fffffff;
    }
}
