/*
 * Models one command-queue entry as a header, holding router source, router destination, command
 * byte and action, and a data part, holding destination address and payload. QueueItem creates
 * both parts in its constructor and forwards its flat properties to them, so those properties work
 * on a new item. The payload's first byte is read as a CwsQCommand and bytes 1 to 8 as an IEEE
 * address.
 */
using System;
using Evvazo.Serial.Portable.BinaryParser;
using Evvazo.Serial.Portable.Cws.Messages;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    public class QueueItemHeader
    {
        [Field(0)]
        public ushort RtrSrcAddr {get;set;}

        [Field(1)]
        public ushort RtrDestAddr {get;set;}

        [Field(2)]
        public byte Command {get;set;}

        [Field(3)]
        public QueueAction Action {get;set;}
    }

    [ParsableClass]
    public class QueueItemData
    {
        private byte[] _payload;

        [Field(0)]
        public ushort DstAddress {get;set;}

        [Field(1, FieldLengthType = FieldLengthType.OneLengthByte)]
        public byte[] Payload { get { return _payload; } set
        {
            if (value == null) throw new Exception("Queue item payload cannot be null");
            _payload = value;
        } }

        public CwsQCommand? CwsQCommand
        {
            get
            {
                // An empty payload gives null; the setter ignores an empty payload and writes 0
                // for null.
                if (Payload.Length == 0) return null;
                return (CwsQCommand)Payload[0];
            }
            set
            {
                if (Payload.Length == 0) return;
                if (value.HasValue) Payload[0] = (byte)value.Value;
                else Payload[0] = 0;
            }
        }

        public ulong? IeeeAddress
        {
            get
            {
                // Needs at least 9 bytes, the command byte plus 8 address bytes, read in
                // BitConverter's platform byte order; a shorter payload gives null and makes the
                // setter do nothing.
                if (Payload.Length < 9) return null;
                return BitConverter.ToUInt64(Payload, 1);
            }
            set
            {
                if (Payload.Length < 9) return;
                if (value.HasValue) Buffer.BlockCopy(BitConverter.GetBytes(value.Value), 0, Payload, 1, 8);
                else Buffer.BlockCopy(BitConverter.GetBytes(0UL), 0, Payload, 1, 8);
            }
        }
    }

    [ParsableClass]
    public class QueueItem
    {
        [Field(0)]
        public QueueItemHeader Header { get; set; }

        [Field(1)]
        public QueueItemData Data { get; set; }

        public ushort RtrSrcAddr
        {
            get { return Header.RtrSrcAddr; }
            set { Header.RtrSrcAddr = value; }
        }

        public ushort RtrDestAddr
        {
            get { return Header.RtrDestAddr; }
            set { Header.RtrDestAddr = value; }
        }

        public byte Command
        {
            get { return Header.Command; }
            set { Header.Command = value; }
        }

        public QueueAction Action
        {
            get { return Header.Action; }
            set { Header.Action = value; }
        }

        public ushort DstAddress
        {
            get { return Data.DstAddress; }
            set { Data.DstAddress = value; }
        }

        public byte[] Payload
        {
            get { return Data.Payload; }
            set { Data.Payload = value; }
        }

        /// <summary>
        /// Read-only at this level; to change the address or the command, go through Data.
        /// </summary>
        public ulong? IeeeAddress
        {
            get { return Data.IeeeAddress; }
        }

        public CwsQCommand? CwsQCommand
        {
            get { return Data.CwsQCommand; }
        }

        public QueueItem()
        {
            Header = new QueueItemHeader();
            Data = new QueueItemData();
        }
    }
}
