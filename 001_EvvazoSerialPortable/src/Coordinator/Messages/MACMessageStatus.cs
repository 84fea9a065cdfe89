/*
 * Status codes backed by int, not byte.
 */
namespace Evvazo.Serial.Portable.Coordinator.Messages
{
	public enum MACMessageStatus : int
	{
		/// <summary>
		/// Values run 0x00–0x02, then without gaps from 0xE0 to 0xF4.
		/// </summary>
		gSuccess_c = 0x00,
		gPanAtCapacity_c = 0x01,
		gPanAccessDenied_c = 0x02,
		gBeaconLoss_c = 0xE0,
		gChannelAccessFailure_c = 0xE1,
		gDenied_c = 0xE2,
		gDisableTrxFailure_c = 0xE3,
		gFailedSecurityCheck_c = 0xE4,
		gFrameTooLong_c = 0xE5,
		gInvalidGts_c = 0xE6,
		gInvalidHandle_c = 0xE7,
		gInvalidParameter_c = 0xE8,
		gNoAck_c = 0xE9,
		gNoBeacon_c = 0xEA,
		gNoData_c = 0xEB,
		gNoShortAddress_c = 0xEC,
		gOutOfCap_c = 0xED,
		gPanIdConflict_c = 0xEE,
		gRealignment_c = 0xEF,
		gTransactionExpired_c = 0xF0,
		gTransactionOverflow_c = 0xF1,
		gTxActive_c = 0xF2,
		gUnavailableKey_c = 0xF3,
		gUnsupportedAttribute_c = 0xF4,
		/// <summary>
		/// 0xFF sits apart from the 0xE0–0xF4 block above.
		/// </summary>
		WIB_CommandTimeout = 0xFF
	} ;
}
