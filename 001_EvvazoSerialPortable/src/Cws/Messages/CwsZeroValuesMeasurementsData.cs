/*
 * Diagnostic reporting zero-valued measurements: a uint time, a measurement count and one signed
 * 16-bit reading per axis.
 */
using Evvazo.Serial.Portable.BinaryParser;

namespace Evvazo.Serial.Portable.Cws.Messages
{
    [ParsableClass]
    [Implements(CwsDiagnosticMessageType.ZeroValuesMeasurements)]
    public class CwsZeroValuesMeasurementsData
    {
        [Field(0)]
        public uint Timestamp { get; set; }

        [Field(1)]
        public byte NMeasurements { get; set; }

        [Field(2)]
        public short accX { get; set; }

        [Field(3)]
        public short accY { get; set; }

        [Field(4)]
        public short accZ { get; set; }

        /// <summary>
        /// Axes print comma-separated in X, Y, Z order.
        /// </summary>
        public override string ToString() =>
            $"time:{Timestamp}, nr measurements:{NMeasurements}, acc:{accX},{accY},{accZ}";
    }
}
