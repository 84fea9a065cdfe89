/*
 * Byte values 1 and 2 with no zero member, so default(UpdateType) is unnamed.
 */
namespace Evvazo.Serial.Portable.Coordinator.Messages
{
	public enum UpdateType : byte
	{
		New = 0x01,
		TimeOut = 0x02,
	}
}
