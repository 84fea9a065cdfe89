/*
 * Byte values MLME = 0 and MCPS = 1; MLME is the default.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
	public enum MsgAllocType : byte
	{
		MLME = 0x00,
		MCPS = 0x01,
	} ;
}
