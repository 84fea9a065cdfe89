/*
 * Parsable indication tagged with NetworkStatsIndication that holds thirty statistics fields,
 * indexed 0 to 29, and formats them into one line. Time is a uint, and most counters are ushort,
 * so they top out at 65535.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Coordinator.Messages
{
    [ParsableClass]
    [Implements(CoordinatorCommand.NetworkStatsIndication)]
    public class NetworkStatisticsIndication : IHasCustomToString
    {
        [Field(0)]
        public uint Time { get; set; }

        [Field(1)]
        public ushort Duration { get; set; }

        [Field(2)]
        public ushort NReceivedEd { get; set; }

        [Field(3)]
        public ushort NReceivedRouter { get; set; }

        [Field(4)]
        public ushort NReceivedParent { get; set; }

        [Field(5)]
        public ushort NSentFromQueue { get; set; }

        [Field(6)]
        public ushort NSendFails { get; set; }

        [Field(7)]
        public ushort NDroppedMsg { get; set; }

        [Field(8)]
        public ushort MaxSendQueue { get; set; }

        [Field(9)]
        public ushort MaxMsgLatency { get; set; }

        [Field(10)]
        public ushort AvgMsgLatency { get; set; }

        [Field(11)]
        public ushort MaxSendLatency { get; set; }

        [Field(12)]
        public ushort AvgSendLatency { get; set; }

        [Field(13)]
        public ushort NSentOtap { get; set; }

        [Field(14)]
        public ushort NFailedOtap { get; set; }

        [Field(15)]
        public ushort NCmdSent { get; set; }

        [Field(16)]
        public ushort NCmdSendFails { get; set; }

        [Field(17)]
        public ushort NCmdExpired { get; set; }

        [Field(18)]
        public ushort MaxPingLatency { get; set; }

        [Field(19)]
        public ushort AvgPingLatency { get; set; }

        /// <summary>
        /// NReceivedAck and NJoins are single bytes, unlike the ushort counters before them, so
        /// they cannot exceed 255.
        /// </summary>
        [Field(20)]
        public byte NReceivedAck { get; set; }

        [Field(21)]
        public byte NJoins { get; set; }

        /// <summary>
        /// ToString divides each of the five CentiSeconds fields by 100.0 and prints two decimals
        /// with an s suffix, so 250 shows as 2.50s.
        /// </summary>
        [Field(22)]
        public ushort CentiSecondsNotRunning { get; set; }

        [Field(23)]
        public ushort CentiSecondsRxOff { get; set; }

        [Field(24)]
        public ushort CentiSecondsBeaconOff { get; set; }

        [Field(25)]
        public ushort CentiSecondsSending { get; set; }

        [Field(26)]
        public ushort CentiSecondsBackoff { get; set; }

        /// <summary>
        /// The three average LQI values are single bytes, printed as plain numbers.
        /// </summary>
        [Field(27)]
        public byte AvgLqiEd { get; set; }

        [Field(28)]
        public byte AvgLqiAck { get; set; }

        [Field(29)]
        public byte AvgLqiPingParent { get; set; }

        /// <summary>
        /// Labels are abbreviated: Rx for received counts, Tx for sends, Otap for NSentOtap and
        /// NFailedOtap, and Cmd for the command counters. Every field appears once, in index order.
        /// </summary>
        public override string ToString()
        {
            return $"C/R Stats, T {Time}, d {Duration}, RxED {NReceivedEd}, RxR {NReceivedRouter}, RxP {NReceivedParent}, Tx {NSentFromQueue}, " +
                   $"TxFail {NSendFails}, TxDropped {NDroppedMsg}, MaxQueue {MaxSendQueue}, " +
                   $"MaxLatency {MaxMsgLatency}, AvgLatency {AvgMsgLatency}, MaxSendLat {MaxSendLatency}, AvgSendLat {AvgSendLatency}, " +
                   $"OtapMsg {NSentOtap}, OtapFailed {NFailedOtap}, CmdSent {NCmdSent}, CmdFail {NCmdSendFails}, CmdExpired {NCmdExpired}, " +
                   $"MaxPingLat {MaxPingLatency}, AvgPingLat {AvgPingLatency}, NRxAck {NReceivedAck}, NJoins {NJoins}, " +
                   $"NotRunning {CentiSecondsNotRunning/100.0:F2}s, RxOff {CentiSecondsRxOff/100.0:F2}s, BeaconOff {CentiSecondsBeaconOff/100.0:F2}s, Sending {CentiSecondsSending/100.0:F2}s, Backoff {CentiSecondsBackoff/100.0:F2}s, " +
                   $"AvgLqiEd {AvgLqiEd}, AvgLqiAck {AvgLqiAck}, AvgLqiPingParent {AvgLqiPingParent}";

        }
    }
}
