namespace Evvazo.Serial.Portable.Cws.Messages
{
	/// <summary>
	/// Each member is one bit of a reset source register byte; zero means no known source.
	/// </summary>
	public enum ResetCodeSRS0 : byte
	{
		PowerOnReset = 0x80,
		ExternalPinReset = 0x40,
		WDOGReset = 0x20,
		LossOfLockReset = 0x08,
		LossOfClockReset = 0x04,
		LowVoltageDetectReset = 0x02,
		LLWUReset = 0x01,
		NONE = 0,		// a catch all for unknown reset sources
	} ;
}
