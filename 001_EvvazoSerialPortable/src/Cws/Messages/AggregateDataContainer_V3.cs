/*
 * Aggregate payload tagged SensorDataType.AggregateData_V3, carrying its own uint Timestamp, which
 * FirstTimestamp returns directly, and a ushort that packs a 4-bit encoding above a 12-bit
 * duration, followed by two temperature and fifteen raw six-byte acceleration samples.
 */
using System.Collections;
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(SensorDataType.AggregateData_V3)]
    public class AggregateDataContainer_V3 : IEnumerable, IAggregateDataContainer
    {
        [Field(0)]
        public uint Timestamp { get; set; }

        [Field(1)]
        public ushort EncodingAndDuration { get; set; }

        [Field(2, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 2)]
        public TemperatureData_V3[] TemperatureItems { get; set; }

        [Field(3, FieldLengthType = FieldLengthType.FixedLength, FieldLength = 15)]
        public AccelerationData_V3[] Items { get; set; }

        public IEnumerator GetEnumerator() => Items.GetEnumerator();

        /// <summary>
        /// Duration of aggregation container.
        /// </summary>
        public ushort Duration
        {
            // Low 12 bits, e.g. 0x1064 yields 100.
            get => (ushort) (EncodingAndDuration & 4095);
            // Values above 4095 wrap, e.g. 5000 stores 904, while the encoding nibble is kept.
            set => EncodingAndDuration = (ushort) ((value & 4095) | (EncodingAndDuration & (15 << 12)));
        }

        /// <summary>
        /// internal container encoding.
        /// </summary>
        public byte Encoding
        {
            // Top 4 bits, e.g. 0x1064 yields 1.
            get => (byte) (EncodingAndDuration >> 12);
            // Only the low 4 bits of value are kept, and the duration bits stay unchanged.
            set => EncodingAndDuration = (ushort) ((value & 15) << 12 | (EncodingAndDuration & 4095));
        }

        public uint FirstTimestamp => Timestamp;
    }
}
