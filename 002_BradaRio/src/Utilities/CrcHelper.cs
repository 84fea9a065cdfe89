/*
 * Computes an 8-bit checksum bit by bit, least significant bit first, starting from zero, and
 * folds in 0x8c whenever the outgoing bit differs.
 */
using System.Collections.Generic;

namespace BradaRio.Utilities
{
    public static class CrcHelper
    {
        public static byte CalculateCrc(IEnumerable<byte> data)
        {
            byte crc = 0;
            foreach (byte b in data)
            {
                byte inbyte = b;
                for (int j = 0; j < 8; ++j)
                {
                    byte mix = (byte)(0x01 & (inbyte ^ crc));
                    crc >>= 1;
                    inbyte >>= 1;
                    if (mix != 0)
                        crc ^= 0x8c;
                }
            }
            // Empty input yields 0; the single byte 0x01 yields 0x5E.
            return crc;
        }
    }
}
