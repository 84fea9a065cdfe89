/*
 * The Timestamp command payload, a single unsigned 32-bit value. ToString prints only the class
 * name, not the timestamp.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass, Implements(CwsCommand.Timestamp)]
    public class TimestampPayload
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public uint Timestamp { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser

        public override string ToString() { return GetType().Name; }
    }
}
