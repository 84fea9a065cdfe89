/*
 * Request and response for UpdateCommandList: the request sends a queue action with a full
 * QueueItem, and the response returns a QueueItem with a packed ushort result.
 */
using System;
using Evvazo.Serial.Portable.BinaryParser;
using Evvazo.Serial.Portable.Cws.Messages;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    public class UpdateCommandListRequest : RequestBase
    {
        public UpdateCommandListRequest()
            : base(CoordinatorCommand.UpdateCommandList)
        {
        }

        [Field(0)]
        public QueueAction Action { get; set; }

        [Field(1)]
        public QueueItem Item { get; set; }

        public override string ToString()
        {
            // IeeeAddress is null for payloads under 9 bytes and then prints as empty; Item must
            // be set before this is called.
            return $"{GetType().Name} cmd:{Item.CwsQCommand} dst:{Item.DstAddress:X4} {Item.IeeeAddress:X16} action:{Action}";
        }
    }

    [ParsableClass]
    [Implements(CoordinatorCommand.UpdateCommandList)]
    public class UpdateCommandListResponse : IHasCustomToString
    {
        [Field(0)]
        public QueueItem Item { get; set; }

        [Field(1)]
        public ushort Result { get; private set; }

        public override string ToString()
        {
            return $"{GetType().Name} cmd:{Item.CwsQCommand} dst:{Item.DstAddress:X4} {Item.IeeeAddress:X16} action:{Action} # queued:{QueueCount}";
        }

        /// <summary>
        /// Result keeps the action in its top 4 bits and the queue count in the low 12, e.g. 0x1003
        /// gives action (QueueAction)1 and count 3.
        /// </summary>
        public QueueAction Action
        {
            get { return (QueueAction)(Result >> 12); }
        }

        public int QueueCount
        {
            get { return Result & 0x0FFF; }
        }
    }
}
