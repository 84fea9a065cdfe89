/*
 * Decodes packed bytes through one BitStream into four tiny floats (8 precision bits, 2 exponent
 * bits, resolution 0.02) and an 8-bit count; the read order is the bit layout, 48 bits in all.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
    public class AccelerometerDataV3Encoding01
    {
        public float MedDiff { get; private set; }

        public float IqqAds { get; private set; }

        public float Sub8MedDiff { get; private set; }

        public float Sub8AvgDiff { get; private set; }

        public short NSkipped { get; private set; }

        public AccelerometerDataV3Encoding01(byte[] paramBytes)
        {
            var bitStream = new BitStream(paramBytes);
            MedDiff = bitStream.ReadFloat(0.02f, 8, 2);
            IqqAds = bitStream.ReadFloat(0.02f, 8, 2);
            Sub8MedDiff = bitStream.ReadFloat(0.02f, 8, 2);
            Sub8AvgDiff = bitStream.ReadFloat(0.02f, 8, 2);
            // The raw 8-bit value is doubled, e.g. 200 becomes 400, so the largest result 510 fits
            // a short.
            NSkipped = (short) (bitStream.ReadUInt32(8) * 2);
        }
    }
}
