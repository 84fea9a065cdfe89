/*
 * Acknowledges a packet by echoing its counter and command; ToString shows only the type name and
 * the counter, in decimal.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[ParsableClass]
	[Implements(CwsCommand.ReceiveAck)]
	public class ReceiveAck : ReceiverMessageBase
	{
		[Field(0)]
		public byte RespPacketCounter { get; set; }

		[Field(1)]
		public CwsCommand RespCommand { get; set; }

		///<inheritdoc />
		public override string ToString()
		{
			return $"{this.GetType().Name} packet:{this.RespPacketCounter}";
		}
	}
}
