/*
 * Byte actions numbered implicitly, from Add = 0 to CommandExpiredAction = 7.
 */
namespace Evvazo.Serial.Portable.Coordinator.Messages
{
	public enum QueueAction : byte
	{
		Add,
		Remove,
		Clear,
		QFull,
		QItemNotFound,
		CommandSentAction,
		CommandFailedAction,
		CommandExpiredAction,
	}
}
