/*
 * Reads and writes unsigned integers of any width up to 32 bits over a byte array, most
 * significant bit first, and layers TinyFloat encoding on top. Reads and writes move one shared
 * bit cursor, so calls must follow the exact field order of the layout. Mixing reads and writes on
 * one instance moves that same cursor.
 */
namespace Evvazo.Serial.Portable.Cws.Messages
{
    public class BitStream
    {
        private readonly byte[] _dataBytes;

        private int _bitPointer;

        public BitStream(byte[] dataBytes)
        {
            _dataBytes = dataBytes;
        }

        public uint ReadUInt32(int nBits)
        {
            uint result = 0;
            for (var i = 0; i < nBits; ++i)
            {
                // Stream bit 0 is the 0x80 bit of byte 0, e.g. bytes {0xB4} read with 3 bits give
                // binary 101 = 5 and leave the cursor at 3.
                var bit = 7 - (_bitPointer % 8);
                var b = _bitPointer / 8;
                var a = (uint) (_dataBytes[b] >> bit) & 1;
                result = (result << 1) + a;
                ++_bitPointer;
            }
            return result;
        }

        public void WriteUInt32(uint value, int nBits)
        {
            var maxValue = uint.MaxValue >> (32 - nBits); // Mask
            // E.g. 300 written in 8 bits becomes 255.
            if (value > maxValue) value = maxValue; // Saturate
            for (var i = nBits - 1; i >= 0; --i)
            {
                var x = (byte) ((value >> i) & 1);
                var b = _bitPointer / 8;
                var bit = 7 - (_bitPointer % 8);
                // Bits are ORed in, so the target bits must start as zero.
                _dataBytes[b] |= (byte) (x << bit);
                ++_bitPointer;
            }
        }
        
        public float ReadFloat(float resolution, byte precisionBits, byte exponentBits)
        {
            var u32 = ReadUInt32(precisionBits + exponentBits);
            return TinyFloat.FromUInt32(u32, resolution, precisionBits, exponentBits);
        }

        public void WriteFloat(float value, float resolution, byte precisionBits, byte exponentBits)
        {
            var u32 = TinyFloat.ToUInt(value, resolution, precisionBits, exponentBits);
            WriteUInt32(u32, precisionBits + exponentBits);
        }
    }
}
