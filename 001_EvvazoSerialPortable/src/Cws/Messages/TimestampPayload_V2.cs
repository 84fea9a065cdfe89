/*
 * The Timestamp_V2 payload: the parent's network address, the IEEE address, the timestamp, two
 * signed 32-bit sample counts and the link quality at the parent.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass, Implements(CwsCommand.Timestamp_V2)]
    public class TimestampPayload_V2
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public ushort ParentAddress { get; set; }
        [Field(1)]
        public ulong IeeeAddress { get; set; }
        [Field(2)]
        public uint Timestamp { get; set; }
        [Field(3)]
        public int TemperatureSampleCount { get; set; }
        [Field(4)]
        public int AccelerometerSampleCount { get; set; }
        /// <summary>
        /// This is nullable, but unlike in V3 it is not marked Optional. ToString prints an empty
        /// text when it is null.
        /// </summary>
        [Field(5)]
        public byte? LqiAtParent { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser
        public override string ToString()
        {
            return $"{GetType().Name} parent:{ParentAddress:X4} lqi:{LqiAtParent}";
        }
    }
}
