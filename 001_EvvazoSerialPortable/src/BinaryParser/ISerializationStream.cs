/*
 * Defines how objects are written: a serializer calls one Write overload per named field, choosing
 * by value type, and nests objects through WriteObject. Some overloads take an extra int count
 * (UInt32, Int32, UInt64, Enum, string); how it is applied is left to each implementation.
 * ParseFunc takes the concrete DeSerializationStream, while SerializeFunc takes this interface.
 */
using System;

namespace Evvazo.Serial.Portable.BinaryParser
{
    public interface ISerializationStream
    {
        void Write(string field, byte val);

        void Write(string field, byte[] val);

        void Write(string field, byte[] val, int offset, int numBytes);

        void Write(string field, UInt16 val);

        void Write(string field, Int16 val);

        void Write(string field, UInt32 val);

        void Write(string field, UInt32 val, int numBytes);

        void Write(string field, Int32 val);

        void Write(string field, Int32 val, int numBytes);

        void Write(string field, UInt64 val);

        void Write(string field, UInt64 val, int numBytes);

        void Write(string field, float val);

        void Write(string field, double val);

        void Write(string field, Enum val);

        void Write(string field, Enum val, int numBytes);

        void Write(string field, string val, System.Text.Encoding encoding);

        void Write(string field, string val, System.Text.Encoding encoding, int lengthBytes);

        void Write(string field, Type type, object val);
        /// <summary>
        /// Only types implementing ISerializable can be passed here.
        /// </summary>
        void WriteObject<T>(string field, T val) where T : ISerializable;
    }

    public delegate void ParseFunc(object obj, DeSerializationStream stream, int level);

    public delegate void SerializeFunc(object obj, ISerializationStream stream, int level);
}
