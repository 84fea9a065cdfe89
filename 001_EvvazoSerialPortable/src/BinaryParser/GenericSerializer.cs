/*
 * Reflects over the given assemblies once, in the constructor, and keeps a list of closures for
 * each parsable type, one per Field attribute. Each closure reads a property and hands its value
 * to an ISerializationStream. Writing an object replays its base type's list and then its own.
 * Nested objects recurse through SerializeObject under their runtime type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Text;

namespace Evvazo.Serial.Portable.BinaryParser
{
    /// <summary>
    /// The write side of GenericParser: for each ParsableClass type it writes the Field properties in
    /// Order, after those of a parsable direct base type, in the layout GenericParser reads.
    /// </summary>
    public class GenericSerializer
    {
        /// <summary>
        /// One ordered list of write closures per parsable type, filled only by the constructor and
        /// read on every write.
        /// </summary>
        private readonly Dictionary<Type, List<SerializeFunc>> _serializers = new Dictionary<Type, List<SerializeFunc>>();

        public GenericSerializer(IEnumerable<Assembly> assemblies)
        {
            var types = from type in assemblies.SelectMany(a => a.ExportedTypes)
                where type.GetTypeInfo().GetCustomAttributes(typeof (ParsableClassAttribute), false).Count() == 1
                select type;
            foreach (var type in types)
            {
                // Declared properties only, so a base type's fields live in the base type's own
                // entry.
                _serializers[type] = (from p in type.GetTypeInfo().DeclaredProperties
                    from a in (FieldAttribute[]) p.GetCustomAttributes(typeof (FieldAttribute), false)
                    orderby a.Order
                    select CreateSerializeFunc(a, p)).ToList();
            }
        }

        public void SerializeObject(Type type, object obj, SerializationStream stream)
        {
            SerializeObject(type, obj, stream, 0);
        }

        private void SerializeObject(Type type, object obj, ISerializationStream stream, int level)
        {
            List<SerializeFunc> baseFields;
            // Only the direct base type's list runs, and it runs first; fields declared two levels
            // up are not written.
            if (_serializers.TryGetValue(type.GetTypeInfo().BaseType, out baseFields))
            {
                baseFields.ForEach(write => write(obj, stream, level));
            }
            // A type that was not scanned throws KeyNotFoundException here.
            _serializers[type].ForEach(write => write(obj, stream, level));
        }

        private SerializeFunc CreateSerializeFunc(FieldAttribute field, PropertyInfo property)
        {
            var name = property.Name;
            var lengthType = field.FieldLengthType;
            // Maps the four prefix kinds to byte counts by enum arithmetic, which relies on them
            // being consecutive: ThreeLengthBytes - OneLengthByte + 1 = 3; any other kind gives 0.
            var lengthBytes = lengthType >= FieldLengthType.OneLengthByte && lengthType <= FieldLengthType.FourLengthBytes
                ? lengthType - FieldLengthType.OneLengthByte + 1
                : 0;
            // Resolved once per attribute, even for properties that are not strings, so a
            // StringEncoding the platform cannot resolve throws while the serializer is being
            // built.
            var encoding = Encoding.GetEncoding(field.StringEncoding);

            return (obj, stream, level) =>
            {
                var value = property.GetValue(obj, null);
                if (property.PropertyType.Equals(typeof (string)))
                {
                    var text = (string) value ?? string.Empty;
                    if (lengthType == FieldLengthType.FixedLength)
                    {
                        var bytes = encoding.GetBytes(text);
                        // Pads with zero bytes or cuts to exactly FieldLength, so "AB" with
                        // FieldLength 4 writes 41 42 00 00.
                        Array.Resize(ref bytes, field.FieldLength);
                        stream.Write(name, bytes);
                    }
                    else if (lengthBytes > 0)
                    {
                        stream.Write(name, text, encoding, lengthBytes);
                    }
                    else
                    {
                        stream.Write(name, text, encoding);
                        if (lengthType == FieldLengthType.ZeroTerminated)
                        {
                            stream.Write(name, (byte) 0);
                        }
                    }
                }
                else if (property.PropertyType.IsArray)
                {
                    // Fixed, fill and property-specified arrays are just their elements; an
                    // optional array left null writes nothing.
                    var elementType = property.PropertyType.GetElementType();
                    var array = (Array) value ?? Array.CreateInstance(elementType, 0);
                    if (lengthBytes > 0)
                    {
                        // The prefix holds the element count, not a byte count, and is written
                        // even for a null array, as 0.
                        stream.Write(string.Format("{0} Length", name), (ulong) array.Length, lengthBytes);
                    }
                    foreach (var element in array)
                    {
                        WriteValue(elementType, element, stream, name, level);
                    }
                }
                else
                {
                    // FieldType, when set, replaces the property type; it only decides between the
                    // value path and the nested-object path.
                    WriteValue(field.FieldType ?? property.PropertyType, value, stream, name, level);
                }
            };
        }

        /// <summary>
        /// Objects are written as their runtime type, the one a TypeFieldSelector picks back.
        /// </summary>
        private void WriteValue(Type type, object value, ISerializationStream stream, string name, int level)
        {
            if (type.GetTypeInfo().IsValueType)
            {
                stream.Write(name, type, value);
            }
            else
            {
                // The value must not be null, since GetType is called on it, and its runtime type
                // must be a scanned parsable type.
                SerializeObject(value.GetType(), value, stream, level + 1);
            }
        }
    }
}
