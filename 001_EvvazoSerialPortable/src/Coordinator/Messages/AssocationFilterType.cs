/*
 * Filter kinds backed by a byte and numbered implicitly 0 to 3.
 */
namespace Evvazo.Serial.Portable.Coordinator.Messages
{
	public enum AssocationFilterType : byte
	{
		AcceptNone,
		AcceptAll,
		MaxSwVersion,
		MinSwVersion,
	}
}
