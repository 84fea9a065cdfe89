/*
 * Declares no members; implementing it only marks a type.
 */
namespace Evvazo.Serial.Portable.BinaryParser
{
    public interface IDeSerializationStream
    {
    }
}
