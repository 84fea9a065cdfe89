/*
 * Announces a new device with its 64-bit IEEE address, its 16-bit network address and a capability
 * flags byte, after the ReceiverMessageBase fields.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[ParsableClass]
	[Implements(CwsCommand.ReceiverNewDevice)]
	public class ReceiverNewDevice : ReceiverMessageBase
	{
		[Field(0)]
		public ulong IeeeAddress { get; set; }

		[Field(1)]
		public ushort NwkAddress { get; set; }

		[Field(2)]
		public byte CapabilityFlags { get; set; }
	}
}
