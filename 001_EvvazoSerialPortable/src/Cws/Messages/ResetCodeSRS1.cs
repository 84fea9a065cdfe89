namespace Evvazo.Serial.Portable.Cws.Messages
{
	/// <summary>
	/// Bit values of the second reset source byte; 0x40 is unused and zero means no known source.
	/// </summary>
	public enum ResetCodeSRS1 : byte
	{
		TamperReset = 0x80,
		StopModeACKReset = 0x20,
		EZPortReset = 0x10,
		MDMHostDebuggerReset = 0x08,
		SWReset = 0x04,
		CoreLockUpReset = 0x02,
		JTAGReset = 0x01,
		NONE = 0,		// a catch all for unknown reset sources
	} ;
}
