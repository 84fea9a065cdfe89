/*
 * Reports a parent-child link change as two 16-bit addresses and a ChangeType, after the
 * ReceiverMessageBase fields.
 */
using System;
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[ParsableClass]
	[Implements(CwsCommand.NetworkUpdate)]
	public class NetworkUpdate : ReceiverMessageBase
	{
		[Field(0)]
		public ushort Parent { get; set; }

		[Field(1)]
		public ushort Child { get; set; }

		[Field(2)]
		public ChangeType Type { get; set; }

		public override string ToString()
		{
			// PacketCounter comes from the base class. X2 and X4 pad with zeros, so Parent 0x1A
			// prints as 001A.
			return $"NetworkUpdate seq:{this.PacketCounter:X2}, parent:{this.Parent:X4}, child:{this.Child:X4}, type:{this.Type}";
		}
	}
}
