/*
 * Byte values 1, 2 and 4 with no zero member; default is unnamed.
 */
namespace Evvazo.Serial.Portable.Cws.Messages.Otap
{
	public enum CwsOtapImageWriteType : byte
	{
		RC_WriteType_WIB800 = 0x1,
		RC_WriteType_WIB900 = 0x2,
		ED_WriteType = 0x04
	} ;
}
