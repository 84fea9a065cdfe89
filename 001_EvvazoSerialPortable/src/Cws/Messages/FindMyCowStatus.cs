/*
 * Byte status values 0 to 3, FindMyCowConfig being 0.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
	public enum FindMyCowStatus : byte
	{
		FindMyCowConfig = 0x00, 
		FindMyCowStart = 0x01, 
		FindMyCowEnd = 0x02, 
		FindMyCowFail = 0x03, 
	}
}
