/*
 * Byte roles: None is 0 and the default, the others count 1 to 5.
 */
namespace Evvazo.Serial.Portable.Coordinator.Messages
{
	public enum DeviceRole : byte
	{
		None = 0,
		Coordinator,
		Router,
		Locator,
		CoordinatorRfTest,
		TestMode,
	}
}
