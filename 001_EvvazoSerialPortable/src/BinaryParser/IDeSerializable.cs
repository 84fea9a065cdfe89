/*
 * Contract for a type with its own DeSerialize step over a DeSerializationStream.
 */
namespace Evvazo.Serial.Portable.BinaryParser
{
    public interface IDeSerializable
    {
        void DeSerialize(DeSerializationStream stream);
    }
}
