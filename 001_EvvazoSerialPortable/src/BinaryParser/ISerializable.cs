/*
 * A type that writes itself; SerializationStream.WriteObject calls its Serialize method.
 */
namespace Evvazo.Serial.Portable.BinaryParser
{
    public interface ISerializable
    {
        void Serialize(ISerializationStream stream);
    }
}
