/*
 * Byte states 0 to 3; Idle is 0 and the default.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
	public enum TxState : byte
	{
		Idle = 0,
		Sending = 1,
		Scanning = 2,
		Polling = 3,
	} ;
}
