/*
 * Receiver ping carrying link quality to the parent, the parent short address and an IEEE address.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(CwsCommand.ReceiverPing)]
    public class ReceiverPing : ReceiverMessageBase
    {
        [Field(0)]
        public byte? LqiToParent { get; set; }

        [Field(1)]
        public ushort? Parent { get; set; }

        [Field(2)]
        public ulong? IeeeAddress { get; set; }

        /// <summary>
        /// Parent prints as four hex digits and the address as sixteen; a null value prints as
        /// empty text.
        /// </summary>
        public override string ToString() => 
            $"{GetType().Name} lqiToParent:{LqiToParent}, packetNumber:{PacketCounter}, parent:{Parent:X4}, mac:{IeeeAddress:X16}";
    }
}
