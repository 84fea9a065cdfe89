/*
 * Byte request codes, mostly multiples of 0x10 from 0x20 to 0xA0.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
	public enum CwsQCommand : byte
	{
		cwsInvalidRequest = 0x00,
		cwsSendTimestampRequest = 0x20,
		cwsSendStatusRequest = 0x30,
		cwsShutdownRequest = 0x50,
		cwsRebootRequest = 0x60,
		cwsSetAccelerometerMode = 0x70, 
		cwsFindMyCowRequest = 0x80, 
		/// <summary>
		/// 0x4C breaks the 0x10 steps and matches CwsCommand.cwsOtapEnableRequest.
		/// </summary>
		cwsOtapEnableRequest = 0x4C, 
		cwsEnableRawDataRequest = 0x90,
		cwsDisableRawDataRequest = 0xA0,
	} ;
}
