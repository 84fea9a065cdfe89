/*
 * Lays out a router's statistics report after the ReceiverMessageBase fields. It holds a time and
 * a duration, then counters, latencies, centisecond time totals and average link qualities, in
 * Field index order. The last two fields are marked Optional and typed as nullable. ToString turns
 * the whole record into one abbreviated line.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[ParsableClass]
	[Implements(CwsCommand.RouterStatistics)]
	public class RouterStatistics : ReceiverMessageBase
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
		/// NReceivedAck and NJoins are single bytes, unlike the ushort counters around them, so
		/// each caps at 255.
		/// </summary>
		[Field(20)]
		public byte NReceivedAck { get; set; }

		[Field(21)]
		public byte NJoins { get; set; }

		/// <summary>
		/// The five CentiSeconds fields are ushorts, so each covers at most 65535 centiseconds,
		/// about 655 seconds.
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
		/// The three AvgLqi fields are single bytes, so each ranges from 0 to 255.
		/// </summary>
		[Field(27)]
		public byte AvgLqiEd { get; set; }

		[Field(28)]
		public byte AvgLqiAck { get; set; }

		[Field(29)]
		public byte AvgLqiPingParent { get; set; }

		/// <summary>
		/// TxTimeouts and Parent are marked Optional and nullable. When they hold null, the
		/// interpolated string prints nothing after their labels.
		/// </summary>
		[Field(30, Optional = true)]
		public byte? TxTimeouts { get; set; }

		[Field(31, Optional = true)]
		public ushort? Parent { get; set; }

		/// <summary>
		/// Divides each centisecond field by 100.0 and shows it with two decimals, so 1234 prints
		/// as 12.34s. Parent uses X4, so 0x2A prints as 002A. The remaining counters print in
		/// decimal.
		/// </summary>
		public override string ToString()
		{
			return $"C/R Stats, T {this.Time}, d {this.Duration}, RxED {this.NReceivedEd}, RxR {this.NReceivedRouter}, RxP {this.NReceivedParent}, Tx {this.NSentFromQueue}, TxFail {this.NSendFails}, TxDropped {this.NDroppedMsg}, MaxQueue {this.MaxSendQueue}, " +
				 $"MaxLatency {this.MaxMsgLatency}, AvgLatency {this.AvgMsgLatency}, MaxSendLat {this.MaxSendLatency}, AvgSendLat {this.AvgSendLatency}, " +
				 $"OtapMsg {this.NSentOtap}, OtapFailed {this.NFailedOtap}, CmdSent {this.NCmdSent}, CmdFail {this.NCmdSendFails}, CmdExpired {this.NCmdExpired}, " +
				 $"MaxPingLat {this.MaxPingLatency}, AvgPingLat {this.AvgPingLatency}, NRxAck {this.NReceivedAck}, NJoins {this.NJoins}, " +
				 $"NotRunning {this.CentiSecondsNotRunning / 100.0:F2}s, RxOff {this.CentiSecondsRxOff / 100.0:F2}s, BeaconOff {this.CentiSecondsBeaconOff / 100.0:F2}s, Sending {this.CentiSecondsSending / 100.0:F2}s, Backoff {this.CentiSecondsBackoff / 100.0:F2}s, " +
				 $"AvgLqiEd {this.AvgLqiEd}, AvgLqiAck {this.AvgLqiAck}, AvgLqiPingParent {this.AvgLqiPingParent}, TxTimeout {this.TxTimeouts}, Parent {this.Parent:X4}";
		}
	}
}
