/*
 * Needed for FlagsAttribute; 0x03 means NotAssociated plus AccFailure.
 */
using System;

namespace Evvazo.Serial.Portable.Cws.Messages
{
	[Flags]
	public enum StatusCodes : byte
	{
		NotAssociated = 0x01,
		AccFailure = 0x02,
		AccIntFailure = 0x04,
		FlashFailure = 0x08,
	} ;
}
