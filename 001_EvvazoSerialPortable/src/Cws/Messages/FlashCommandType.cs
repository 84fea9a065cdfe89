/*
 * Byte values Read = 0 and Write = 1; Read is the default.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
	public enum FlashCommandType : byte
	{
		Read = 0x00,
		Write = 0x01,
	} ;
}
