/*
 * Reports a lost device by its 16-bit network address; only the CwsCommand value differs from
 * ReceiverDeviceJoined.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[ParsableClass]
	[Implements(CwsCommand.ReceiverDeviceLost)]
	public class ReceiverDeviceLost : ReceiverMessageBase
	{
		[Field(0)]
		public ushort NwkAddress { get; set; }
	}
}
