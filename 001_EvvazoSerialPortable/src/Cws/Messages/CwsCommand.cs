/*
 * Byte command codes in explicit groups: 0x00–0x0C, 0x40–0x4D, 0xA0–0xAD, 0xE2–0xE3 and 0xF0–0xF1.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
	public enum CwsCommand : byte
	{
		StatusData = 0x00, 
		Timestamp = 0x01, 
		SensorData = 0x02, 
		Timestamp_V2 = 0x07, 
		/// <summary>
		/// Declared after Timestamp_V2 but holds 0x06; every value is explicit, so the order of
		/// declaration has no effect.
		/// </summary>
		FindMyCowConfirmData = 0x06, 
		SensorData_V2 = 0x09, 
		Timestamp_V3 = 0x0A,
		Statistics = 0x0B,
        LogMessage = 0x0C,
        FindMyCowPing = 0xE2,
		CWS_Diagnostic = 0xE3,
		cwsOtapStartSequence = 0x40, 
		cwsOtapDescriptorRequest = 0x41, 
		cwsOtapDescriptorResponse = 0x42, 
		cwsOtapDataRequest = 0x43, 
		cwsOtapDataResponse = 0x44, 
		cwsOtapValidatedRequest = 0x45, 
		wibOtapStartSequence = 0x46, 
		wibOtapDescriptorRequest = 0x47, 
		wibOtapDescriptorResponse = 0x48, 
		wibOtapDataRequest = 0x49, 
		wibOtapDataResponse = 0x4A, 
		wibOtapValidatedRequest = 0x4B, 
		/// <summary>
		/// Same value, 0x4C, as CwsQCommand.cwsOtapEnableRequest.
		/// </summary>
		cwsOtapEnableRequest = 0x4C, 
		cwsOtapStatusResponse = 0x4D,
		ReceiverDiagnostics = 0xA0, 
		ReceiverPing = 0xA1, 
		ReceiverCapability = 0xA2, 
		ReceiverStop = 0xA3, 
		ReceiverNewDevice = 0xA4, 
		ReceiverDeviceJoined = 0xA5, 
		ReceiverDeviceLost = 0xA6, 
		ReceiveAck = 0xA7, 
		NetworkUpdate = 0xA8, 
		/// <summary>
		/// 0xAA has no member; the next is 0xAB.
		/// </summary>
		ReceiverCwsQUpdateResponse = 0xA9, 
		RouterDeviceInfo = 0xAB, 
		RouterDeviceInfoV2 = 0xAC, 
		RouterStatistics = 0xAD, 
		DevTimingsMessage = 0xF0,
		DevRawAcceleromentData = 0xF1,
	} ;
}
