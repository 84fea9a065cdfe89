/*
 * Parsable response tagged with a CwsCommand value rather than a CoordinatorCommand, reporting the
 * queue action, a packed result, the destination, a payload and trailing bytes.
 */
using System;
using Evvazo.Serial.Portable.BinaryParser;
using Evvazo.Serial.Portable.Cws.Messages;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    [Implements(CwsCommand.ReceiverCwsQUpdateResponse)]
    public class ReceiverQueueItemResponse : IHasCustomToString
    {
        private byte[] _payload;

        [Field(0)]
        public QueueAction Action { get; set; }

        [Field(1)]
        public ushort Result { get; set; }

        [Field(2)]
        public ushort DestAddr { get; set; }

        [Field(3, FieldLengthType = FieldLengthType.OneLengthByte)]
        public byte[] Payload { get { return _payload; } set {
                if (value == null) throw new Exception("Payload can't be null");
                _payload = value;
            }
        }

        [Field(4, FieldLengthType = FieldLengthType.FillField)]
        public byte[] TrailingBytes { get; set; }

        public CwsQCommand CwsQCommand
        {
            get
            {
                // An empty payload maps to cwsInvalidRequest instead of reading past the array.
                if (_payload.Length == 0) return CwsQCommand.cwsInvalidRequest;
                return (CwsQCommand)_payload[0];
            }
        }

        /// <summary>
        /// Result packs two values: the low 12 bits are a queue count and the top 4 bits an action,
        /// so 0x2005 gives QueueCount 5 and ResultAction (QueueAction)2.
        /// </summary>
        public int QueueCount
        {
            get { return (int)Result & 0x0FFF; }
        }

        public QueueAction ResultAction
        {
            get { return (QueueAction)(Result >> 12); }
        }

        public override string ToString()
        {
            return $"{GetType().Name} dst:{DestAddr:X4} action:{Action} result action:{ResultAction} # queued:{QueueCount}";
        }
    }
}
