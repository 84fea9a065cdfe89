/*
 * Byte types 0x04–0x09; Vbattery, 0x06, is declared last.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
	public enum SensorDataType : byte
	{
		Temperature = 0x04,
		Acceleration = 0x05,
		AggregateData = 0x07,
		AggregateData_V2 = 0x08,
        AggregateData_V3 = 0x09,
		Vbattery = 0x06,
	}
}
