/*
 * A compact sample record holding three single bytes in field order: inner and outer temperature,
 * then battery. It has no base class.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    public class TemperatureData_V2
    {
        #region Defenition of Message Structure - Used by BinaryParser

        [Field(0)]
        public byte InnerTemperature { get; set; }

        [Field(1)]
        public byte OuterTemperature { get; set; }

        [Field(2)]
        public byte Vbattery { get; set; }

        #endregion // Defenition of Message Structure - Used by BinaryParser
    }
}
