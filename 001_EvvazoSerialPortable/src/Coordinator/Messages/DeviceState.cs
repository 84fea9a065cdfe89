/*
 * Byte states with explicit values 0x00–0x07 and 0x0B; Unknown takes 0xFF.
 */
namespace Evvazo.Serial.Portable.Coordinator.Messages
{
	public enum DeviceState : byte
	{
		Starting = 0x00,
		CoordStartState = 0x01,
		CoordRunningState = 0x02,
		RouterScanNetworkState = 0x03,
		RouterJoinNetworkState = 0x04,
		RouterRunningState = 0x05,
		OtapState = 0x06,
		OtapWib900State = 0x07,
		OldRunningState = 0x0B,
		Unknown = 0xFF,
	}
}
