/*
 * Base for receiver messages, contributing a single-byte packet counter.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    public class ReceiverMessageBase
    {
        [Field(0)]
        public byte PacketCounter { get; set; }
    }
}
