/*
 * Carries a single capability flags byte after the ReceiverMessageBase fields, tied to
 * CwsCommand.ReceiverCapability.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[ParsableClass]
	[Implements(CwsCommand.ReceiverCapability)]
	public class ReceiverCapability : ReceiverMessageBase
	{
		[Field(0)]
		public byte CapabilityFlags { get; set; }
	}
}
