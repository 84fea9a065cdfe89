/*
 * Top-level frame: 16-bit source and destination addresses and a CwsCommand whose value selects
 * the Payload class through matching Implements tags.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    public class CwsMessage
    {
        [Field(0)]
        public ushort SrcAddress { get; set; }

        [Field(1)]
        public ushort DstAddress { get; set; }

        [Field(2)]
        public CwsCommand Command { get; set; }

        [Field(3, TypeFieldSelector = "Command")]
        public object Payload { get; set; }
    }
}
