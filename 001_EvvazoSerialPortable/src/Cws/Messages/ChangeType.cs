/*
 * Byte values 1 and 2; zero, the default, has no name.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
	public enum ChangeType : byte
	{
		NewChild = 1,
		Timeout = 2,
	}
}
