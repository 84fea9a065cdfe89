/*
 * Reports a joined device by its 16-bit network address, with the same layout as
 * ReceiverDeviceLost.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[ParsableClass]
	[Implements(CwsCommand.ReceiverDeviceJoined)]
	public class ReceiverDeviceJoined : ReceiverMessageBase
	{
		[Field(0)]
		public ushort NwkAddress { get; set; }
	}
}
