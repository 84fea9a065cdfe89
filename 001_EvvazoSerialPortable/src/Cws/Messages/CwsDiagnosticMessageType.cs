/*
 * Byte types counting up from ResetSource = 0 to CommandPollFail = 7.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
	public enum CwsDiagnosticMessageType : byte
	{
		ResetSource = 0x00,
		AccReconfigure,
		FlashError,
		MemAllocError,
		LowVoltageDetect,
		TxMessageTimeout,
		ZeroValuesMeasurements,
		CommandPollFail,
	}
}
