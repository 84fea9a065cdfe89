/*
 * Byte order that SerializationStream applies to its multi-byte numeric writes.
 */
namespace Evvazo.Serial.Portable.BinaryParser
{
    public enum Endiannes
    {
        BigEndian,
        LittleEndian
    }
}
