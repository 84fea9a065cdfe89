/*
 * Receiver statistics message tagged CwsCommand.ReceiverDiagnostics, from the enum that
 * CwsMessage.Command uses to select a payload. It adds nine signed 32-bit fields, mostly retry,
 * loss and overflow counters plus a send queue maximum, to the PacketCounter inherited from
 * ReceiverMessageBase.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(CwsCommand.ReceiverDiagnostics)]
    public class ReceiverDiagnostics : ReceiverMessageBase
    {
        [Field(0)]
        public int TotalRetries { get; set; }
        
        [Field(1)]
        public int LostMessages { get; set; }
        
        [Field(2)]
        public int MessagesNotForwarded { get; set; }
        
        [Field(3)]
        public int LostParentConnections { get; set; }
        
        [Field(4)]
        public int NotAckRouterMsgs { get; set; }
        
        [Field(5)]
        public int RouterQOverflows { get; set; }
        
        [Field(6)]
        public int SendQMax { get; set; }
        
        [Field(7)]
        public int SendQOverflows { get; set; }
        
        [Field(8)]
        public int TotalSendDataMsgs { get; set; }
    }
}
