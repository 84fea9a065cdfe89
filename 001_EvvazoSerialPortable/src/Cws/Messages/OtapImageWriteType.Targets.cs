/*
 * Same codes as CwsOtapImageWriteType, plus None = 0 as default.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
	public enum OtapImageWriteType : byte
	{
		None = 0x00,
		RC_WriteType_WIB800 = 0x1,
		RC_WriteType_WIB900 = 0x2,
		ED_WriteType = 0x04
	} ;
}
