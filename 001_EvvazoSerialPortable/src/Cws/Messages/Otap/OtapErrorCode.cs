/*
 * Byte result codes 0x00–0x08; 0x00 means verify success.
 */
namespace Evvazo.Serial.Portable.Cws.Messages.Otap
{
	public enum OtapErrorCode : byte
	{
		gOtapVerifySuccess			= 0x00,
		gOtapImageCrcFailed			= 0x01,
		gOtapImageSizeInvalid		= 0x02,
		gOtapEepromImageChunkFailed = 0x03,
		gOtapDescriptorVersionInvalid = 0x04,
		/// <summary>
		/// 0x05 reports a pending state, not success or failure.
		/// </summary>
		gOtapPending				= 0x05,
		gOtapCommitImageFailed		= 0x06,
		gOtapSequenceCancelled		= 0x07,
		gOtapInvalidStatus			= 0x08
	} ;
}
