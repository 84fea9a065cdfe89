/*
 * Byte command codes for the coordinator; each code must match what the other side sends.
 */
namespace Evvazo.Serial.Portable.Coordinator.Messages
{
	public enum CoordinatorCommand : byte
	{
		GetCurrentState,
		Start,
		Stop,
		Ping,
		SetConfiguration,
		SetOtapDescriptor,
		SetOtapDataShort,
		UpdateCommandList,
		GetCommandList,
		ClearNvm,
		WriteNvm,
		GetDeviceInformation,
		Reset,
		VerifyOtapData,
		GetConfiguration,
		GetStatus,
		SetAssocationPermit,
		GetConfigurationDualPan,
		GetOtapDescriptorCommand,
		SetDualPanSwitch,
		SetFilteredAssocationPermit,
		/// <summary>
		/// Implicit codes end at SetFilteredAssocationPermit = 0x14, so 0x15–0x1A have no names.
		/// </summary>
		GetDeviceInformationV2 = 0x1B,
		/// <summary>
		/// Indications count up from here: AssociationIndication is 0x21, and so on up to
		/// CwsPingMessage = 0x2A.
		/// </summary>
		StateChangedIndication = 0x20,
		AssociationIndication,
		PollIndication,
		DataIndication,
		DebugIndication,
		CommandSentIndication,
		NetworkUpdateIndication,
		LqiIndication,
		NetworkStatsIndication,
		AssociationRejectedIndication,
		CwsPingMessage,
		SetOtapDataLong = 0x36,
		InvalidCommand = 0xFF,
	}
}
