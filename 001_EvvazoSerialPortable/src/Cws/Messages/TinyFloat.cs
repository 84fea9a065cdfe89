namespace Evvazo.Serial.Portable.Cws.Messages
{
    /// <summary>
    /// A small unsigned float that keeps the low precisionBits bits as mantissa and the bits above
    /// them as exponent.
    /// </summary>
    public static class TinyFloat
    {
        public static float FromUInt32(uint value, float resolution, byte precisionBits, byte exponentBits)
        {
            // For example, with precisionBits = 3 the mask is 7, so value 0b10101 gives precision
            // 5 and exponent 2.
            var precisionMask = (1 << precisionBits) - 1;
            var precision = (value & precisionMask);
            var exponent = value >> precisionBits;

            var noneNormalizedIndicator = 1U;
            if (exponent > 0)
            {
                precision += (1 << precisionBits);
                // A nonzero exponent adds the implicit leading bit and scales by 2^(exponent-1).
                // In the example, (5+8)*2 = 26 units of resolution.
                noneNormalizedIndicator = (1U << ((int)exponent - 1));
            }
            // An exponent of zero is the denormal range, where the result is precision *
            // resolution and nothing is scaled.
            return precision * resolution * noneNormalizedIndicator;
        }
        /// <summary>
        /// Inverse of FromUInt32. Values too large to encode are clamped to the largest encodable
        /// code rather than wrapping.
        /// </summary>
        public static uint ToUInt(float value, float resolution, byte precisionBits, byte exponentBits)
        {
            var x = value / resolution;

            var normalizedThreshold = (1u << precisionBits) - 1;
            var signMask = (1u << (precisionBits + 1)) - 1;
            var maxExponent = (1u << exponentBits) - 1;

            // check we can store it as a regular number (format S.111) 
            if ((uint)(x + 0.5) <= normalizedThreshold)
                return (uint)(x + 0.5);

            // count how many rounds we have to remove precision, while checking our exponent fits in the remaining bits
            uint shifts = 1;

            // x is halved until it fits in precisionBits+1 bits, so the leading bit can be dropped
            // as the implicit one.
            while (((uint)(x + 0.5) > signMask) && (shifts <= maxExponent))
            {
                shifts += 1;
                x /= 2;
            }

            // check we didn't overflow
            if (shifts > maxExponent)
            {
                // This is the largest exponent combined with a full mantissa, the saturated
                // maximum.
                return (maxExponent << precisionBits) + normalizedThreshold;
            }

            // rounding value
            return (((uint)(x + 0.5)) & normalizedThreshold) + (shifts << precisionBits);
        }
    }
}
