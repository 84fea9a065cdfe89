/*
 * Builds, by reflection, a binary deserializer for classes marked ParsableClass in the given
 * assemblies and fills new instances from a DeSerializationStream. The constructor creates one
 * TypeParser per such type, which turns the type's declared Field-attributed properties into an
 * ordered list of delegates. It then indexes the parsers by type and by Implements value, and only
 * after every parser exists does it link each one to its base type's parser. Parsing creates an
 * instance, runs the base parser's delegates and then its own, each reading one property and
 * setting it at once, so later fields can read lengths or type selectors from earlier ones. Nested
 * objects and array elements recurse back through GenericParser, with a level counter that grows
 * at each nesting for the debug log.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Text;
using Splat;

namespace Evvazo.Serial.Portable.BinaryParser
{
    /// <summary>
    /// Holds the parser registry, which is built once in the constructor; during parsing the two
    /// dictionaries are only read.
    /// </summary>
    public class GenericParser : IEnableLogger
    {
        /// <summary>
        /// Wraps Splat's NullLogger, so the Debug calls in this class produce no output.
        /// </summary>
        private readonly IFullLogger _logger;
        /// <summary>
        /// Maps each type that has exactly one ParsableClassAttribute to its parser. Nested fields
        /// and base types are looked up here, and a type missing from it makes the indexer throw
        /// KeyNotFoundException.
        /// </summary>
        private readonly Dictionary<Type, TypeParser> _parsers = new Dictionary<Type, TypeParser>();
        /// <summary>
        /// Maps each Implements value to the parser of the type that declares it, for fields whose
        /// concrete type is chosen by an earlier selector property. Keys compare by the boxed
        /// values' Equals, so an enum member only matches a selector of the same enum type and
        /// value.
        /// </summary>
        private readonly Dictionary<object, TypeParser> _typeSpecifiers = new Dictionary<object, TypeParser>();

        public GenericParser(IEnumerable<Assembly> assemblies)
        {
            _logger = new WrappingFullLogger(new NullLogger());
            _logger.Debug("Initialize generic parser");
            foreach (var assembly in assemblies)
            {
                _logger.Debug("Include assembly: {0}", assembly.GetName().Name);
            }

            // The query is lazy, and ToArray below runs it once, so the same TypeParser instances
            // are stored in the dictionaries and later get their base parsers linked. Enumerating
            // the query twice would construct a second, unlinked set. Each TypeParser constructor
            // already builds its field delegates, so a bad Field attribute throws here.
            var parsers = from a in assemblies.SelectMany(a => a.ExportedTypes, (a, type) => new {assembly = a, type})
                where a.type.GetTypeInfo().GetCustomAttributes(typeof (ParsableClassAttribute), false).Count() == 1
                select new TypeParser(a.type, this);

            var parseArray = parsers.ToArray();

            foreach (var parseObject in parseArray)
            {
                _parsers[parseObject.ParsingType] = parseObject;
                var attributes = (ImplementsAttribute[])
                    parseObject.ParsingType.GetTypeInfo().GetCustomAttributes(typeof (ImplementsAttribute),false);
                foreach (var attribute in attributes)
                {
                    // Two types claiming the same Implements value would make the selector
                    // ambiguous, so construction fails instead of letting the last one win.
                    if (_typeSpecifiers.ContainsKey(attribute.Value))
                    {
                        throw new Exception(string.Format("Multiple implementations for enum value {0}",
                            attribute.Value));
                    }
                    _logger.Debug("Type {0} implements {1}", parseObject.ParsingType.Name, attribute.Value);
                    _typeSpecifiers[attribute.Value] = parseObject;
                }
            }

            // Base parsers are linked in a second pass because a base type may come after its
            // subclass in the array, and it must already be in _parsers when the link is made.
            foreach (var parseObject in parseArray)
            {
                parseObject.ResolveDependencies();
            }
        }

        /// <summary>
        /// Picks the parser registered for a selector value read from an already-parsed property. A
        /// null specifier makes ContainsKey throw ArgumentNullException before the message below is
        /// reached.
        /// </summary>
        private object ParseObjectForSpecifier(object specifier,
            DeSerializationStream stream, Int32 level)
        {
            if (!_typeSpecifiers.ContainsKey(specifier))
            {
                throw new Exception(string.Format("No implementation for specifier {0}", specifier));
            }
            return _typeSpecifiers[specifier].Parse(stream, level);
        }

        /// <summary>
        /// Level 0 marks a top-level parse, and TypeParser.ParseIn logs the type name only in that
        /// case.
        /// </summary>
        private object ParseObject(Type type, DeSerializationStream stream, Int32 level = 0)
        {
            return _parsers[type].Parse(stream, level);
        }

        /// <summary>
        /// Entry point: parses T from the current position and requires the whole stream to be
        /// consumed. For example, a 10-byte stream whose T fields take 8 bytes throws with 2 bytes
        /// left instead of returning a partial match.
        /// </summary>
        public T ParseObject<T>(DeSerializationStream stream)
        {
            object result = ParseObject(typeof (T), stream);
            if (stream.BytesLeft > 0)
            {
                throw new Exception(string.Format("{0} bytes left after parsing {1}", stream.BytesLeft,
                    typeof (T).Name));
            }
            return (T) result;
        }


        /// <summary>
        /// Parses one registered type. Initialize builds per-property delegates from the type's
        /// declared properties only, and ResolveDependencies adds the parser of a parsable base
        /// type, whose fields are read first.
        /// </summary>
        private class TypeParser : IEnableLogger
        {
            private readonly Type _parsingType;
            private readonly GenericParser _parser;
            /// <summary>
            /// ParseFunc delegates in wire order; each one reads one value and assigns it to its
            /// property.
            /// </summary>
            private List<ParseFunc> _attributes;
            /// <summary>
            /// Stays null when the base type is not parsable, and Parse then reads only this type's
            /// own fields.
            /// </summary>
            private TypeParser _baseParser;
            private IFullLogger _logger;

            public TypeParser(Type parsingType, GenericParser parser)
            {
                _logger = new WrappingFullLogger(new NullLogger());
                _logger.Debug("Initialize TypeParser for type {0}", parsingType.Name);
                _parsingType = parsingType;
                _parser = parser;

                Initialize();
            }

            public Type ParsingType
            {
                get { return _parsingType; }
            }

            /// <summary>
            /// DeclaredProperties excludes inherited properties, which is why base fields come
            /// through _baseParser. Orders must run 0, 1, 2, … with no gaps or repeats. With orders
            /// 0, 1, 3 the third entry sits at index 2 and throws, and two 0s make the second one
            /// throw at index 1. A property carrying two Field attributes appears twice and is
            /// checked the same way.
            /// </summary>
            private void Initialize()
            {
                var properties = (from p in _parsingType.GetTypeInfo().DeclaredProperties
                    from a in (FieldAttribute[])
                        p.GetCustomAttributes(typeof (FieldAttribute), false)
                    orderby a.Order
                    select new {Property = p, Attribute = a}).ToArray();
                _attributes = new List<ParseFunc>();
                for (int i = 0; i < properties.Count(); i++)
                {
                    _logger.Debug("  Initialize TypeParser field {0}", properties[i].Property.Name);
                    if (properties[i].Attribute.Order != i)
                    {
                        throw new Exception(string.Format("Invalid order on field {0}.{1}",
                            properties[i].Property.DeclaringType.Name, properties[i].Property.Name));
                    }
                    _attributes.Add(CreateParseFunc(properties[i].Attribute, _parser, properties[i].Property));
                }
            }

            /// <summary>
            /// Must run after every TypeParser is registered in the owning parser's _parsers. A
            /// parsable base type that is not registered itself makes the lookup throw
            /// KeyNotFoundException.
            /// </summary>
            public void ResolveDependencies()
            {
                if (_parsingType.GetTypeInfo().BaseType.GetTypeInfo().GetCustomAttributes(
                    typeof (ParsableClassAttribute), false).Length != 0)
                {
                    Type baseType = _parsingType.GetTypeInfo().BaseType;
                    _baseParser = _parser._parsers[baseType];
                }
            }

            /// <summary>
            /// Activator.CreateInstance needs a public parameterless constructor on the type. The
            /// base parser's ParseIn fills the fields declared on the base type before this type's
            /// own fields, using only that parser's own delegate list.
            /// </summary>
            public object Parse(DeSerializationStream stream, Int32 level)
            {
                object obj = Activator.CreateInstance(ParsingType);

                if (_baseParser != null)
                {
                    _baseParser.ParseIn(obj, stream, level);
                }
                ParseIn(obj, stream, level);
                return obj;
            }

            /// <summary>
            /// level is a local copy, so the top-level increment raises the level only for this
            /// type's fields. Delegates run in list order, so a field can depend on values that
            /// earlier fields have already set.
            /// </summary>
            private void ParseIn(object instance, DeSerializationStream stream, Int32 level)
            {
                // Only the outermost call logs the type name. Nested objects arrive with level at
                // least 1 because their callers pass level + 1.
                if (level == 0)
                {
                    _logger.Debug("Parse {0}", ParsingType.Name);
                    level++;
                }

                foreach (var attribute in _attributes)
                {
                    attribute.Invoke(instance, stream, level);
                }
            }

            /// <summary>
            /// Checks that the length mode and the property type agree, then picks a reader for the
            /// mode.
            /// </summary>
            private ParseFunc CreateParseFunc(FieldAttribute fieldInfo, GenericParser parser, PropertyInfo property)
            {
                if (parser == null)
                    throw new ArgumentNullException("parser");

                if (property == null)
                    throw new ArgumentException("property");

                // Arrays and strings need a length mode to know where they end, and the next check
                // allows a length mode only on them.
                if (property.PropertyType.IsArray || property.PropertyType.Equals(typeof (string)))
                {
                    if (fieldInfo.FieldLengthType == FieldLengthType.NoLength)
                    {
                        throw new Exception(
                            string.Format(
                                "PropertyType of property {0} is Array or String, but no FieldLengthType isn't specified",
                                property.Name));
                    }
                }

                if (fieldInfo.FieldLengthType != FieldLengthType.NoLength)
                {
                    if (!property.PropertyType.IsArray && !property.PropertyType.Equals(typeof (string)))
                    {
                        throw new Exception(
                            string.Format(
                                "PropertyType of property {0} isn't a Array or String, but FieldLengthType is specified",
                                property.Name));
                    }
                }

                Func<object, DeSerializationStream, Int32, object> parseImpl;

                switch (fieldInfo.FieldLengthType)
                {
                    // ImplicitLength reads a single value. An explicit FieldType or a missing
                    // selector gives a fixed type; otherwise the type is picked at parse time from
                    // the selector property.
                    case FieldLengthType.ImplicitLength:
                        if (fieldInfo.FieldType != null || String.IsNullOrEmpty(fieldInfo.TypeFieldSelector))
                        {
                            parseImpl = InitNormalField(parser, property, fieldInfo);
                        }
                        else
                        {
                            parseImpl = InitTypeFieldSelectorField(parser, property, fieldInfo);
                        }
                        break;
                    case FieldLengthType.FixedLength:
                        parseImpl = InitFixedLengthField(parser, property, fieldInfo);
                        break;
                    case FieldLengthType.FillField:
                        parseImpl = InitFillField(parser, property, fieldInfo);
                        break;
                    case FieldLengthType.OneLengthByte:
                        parseImpl = InitNLengthField(1, parser, property, fieldInfo);
                        break;
                    case FieldLengthType.TwoLengthBytes:
                        parseImpl = InitNLengthField(2, parser, property, fieldInfo);
                        break;
                    case FieldLengthType.ThreeLengthBytes:
                        parseImpl = InitNLengthField(3, parser, property, fieldInfo);
                        break;
                    case FieldLengthType.FourLengthBytes:
                        parseImpl = InitNLengthField(4, parser, property, fieldInfo);
                        break;
                    // The encoding is resolved once at setup, so every parse reuses it.
                    // Encoding.GetEncoding throws for an unknown name, so a bad StringEncoding
                    // fails during construction.
                    case FieldLengthType.ZeroTerminated:
                        if (!property.PropertyType.Equals(typeof (string)))
                        {
                            throw new Exception("ZeroTerminated is only supported for string types");
                        }
                        var encodingZero = Encoding.GetEncoding(fieldInfo.StringEncoding);
                        parseImpl = (obj, stream, level) => ParseZeroTerminatedString(stream, level, property,
                            encodingZero);

                        break;
                    case FieldLengthType.PropertySpecified:
                        parseImpl = InitPropertySpecifiedLengthField(parser, property, fieldInfo);
                        break;
                    // Any mode without a case here ends in ArgumentOutOfRangeException.
                    default:
                        throw new ArgumentOutOfRangeException();
                }

                // The value is stored on the instance passed to ParseIn right after it is read.
                // For a base type's field, that instance is the subclass object being built.
                return (obj, stream, level) => property.SetValue(obj, parseImpl(obj, stream, level), null);
            }

            /// <summary>
            /// The length comes from another property of the same object, so that property must
            /// have a lower Order and already be set when this delegate runs. GetRuntimeProperty
            /// finds public properties by name, including inherited ones.
            /// </summary>
            private Func<object, DeSerializationStream, Int32, object> InitPropertySpecifiedLengthField(
                GenericParser parser, PropertyInfo property, FieldAttribute fieldInfo)
            {
                if (String.IsNullOrWhiteSpace(fieldInfo.FieldLengthSelector))
                {
                    throw new Exception(
                        "FieldLengthType.PropertySpecified is set, but no FieldLengthSelector specified");
                }
                var lengthSpecifier = property.DeclaringType.GetRuntimeProperty(fieldInfo.FieldLengthSelector);
                if (lengthSpecifier == null)
                {
                    throw new Exception("FieldLengthSelector is not found as a property");
                }
                if (property.PropertyType.IsArray)
                {
                    var elementType = property.PropertyType.GetElementType();
                    _logger.Debug("    field: {0} Type: {1}[{2}]", property.Name, elementType.Name, fieldInfo.FieldLengthSelector);

                    Func<Type, DeSerializationStream, Int32, object> elementParser;
                    if (elementType.GetTypeInfo().IsValueType)
                    {
                        elementParser = (obj, stream, level) => ParseValueType(elementType, stream, level, property);
                    }
                    else
                    {
                        elementParser = (obj, stream, level) => ParseObject(elementType, stream, level, parser,
                            property);
                    }

                    return (obj, stream, level) =>
                    {
                        // The unboxing cast requires the length property to hold an Int32; a byte
                        // or ushort count throws InvalidCastException. For example, Count = 3 with
                        // 10 bytes left yields a 3-element array.
                        Int32 length = (int) lengthSpecifier.GetValue(obj, null);
                        return ParseArray(stream, elementType, elementParser, length, level, property);
                    };
                }
                throw new Exception(
                    "Only arrays supported with FieldLengthType.PropertySpecified");
            }

            /// <summary>
            /// The length prefix is lengthBytes wide, 1 to 4 from the switch above. Arrays read the
            /// prefix and then that many elements, while strings leave prefix handling to
            /// ReadVarString.
            /// </summary>
            private Func<object, DeSerializationStream, Int32, object> InitNLengthField(
                Int32 lengthBytes, GenericParser parser, PropertyInfo property, FieldAttribute field)
            {
                if (property.PropertyType.IsArray)
                {
                    var elementType = property.PropertyType.GetElementType();
                    _logger.Debug("    field: {0} Type: {1}[{2} Length Byte(s)]", property.Name, elementType.Name,
                        lengthBytes);

                    Func<Type, DeSerializationStream, Int32, object> elementParser;
                    // Value-type elements are read directly from the stream; other elements are
                    // parsed through their registered TypeParser, one level deeper.
                    if (elementType.GetTypeInfo().IsValueType)
                    {
                        elementParser = (obj, stream, level) => ParseValueType(elementType, stream, level, property);
                    }
                    else
                    {
                        elementParser = (obj, stream, level) => ParseObject(elementType, stream, level, parser,
                            property);
                    }

                    // The prefix is read again on every parse, so each message carries its own
                    // element count.
                    return (obj, stream, level) => ParseNLengthArray(stream, elementType, elementParser,
                        lengthBytes, level, property);
                }
                if (property.PropertyType.Equals(typeof (string)))
                {
                    var encodingN = Encoding.GetEncoding(field.StringEncoding);
                    return (obj, stream, level) => ParseNLengthString(stream, level, lengthBytes,
                        property, encodingN);
                }
                throw new Exception("Invalid use of InitNLengthField (must be array or string)");
            }

            /// <summary>
            /// FieldType, when set, replaces the property's declared type. This lets a property
            /// typed as a base class or interface be filled with a registered concrete type that is
            /// assignable to it.
            /// </summary>
            private Func<object, DeSerializationStream, Int32, object> InitNormalField(
                GenericParser parser, PropertyInfo property, FieldAttribute field)
            {
                var type = field.FieldType ?? property.PropertyType;
                _logger.Debug("    field: {0}, Type: {1}", property.Name, type.Name);


                if (type.GetTypeInfo().IsValueType)
                {
                    return (obj, stream, level) => ParseValueType(type, stream, level, property);
                }
                return (obj, stream, level) => ParseObject(type, stream, level, parser, property);
            }

            /// <summary>
            /// At parse time, the selector property's current value, set by an earlier field, picks
            /// the concrete parser from _typeSpecifiers. The parsed object must be assignable to
            /// this property.
            /// </summary>
            private Func<object, DeSerializationStream, Int32, object> InitTypeFieldSelectorField(
                GenericParser parser, PropertyInfo property, FieldAttribute field)
            {
                var typeSelectorProperty = property.DeclaringType.GetRuntimeProperty(field.TypeFieldSelector);
                _logger.Debug("    field: {0} Type selected by: {1} ({2})", property.Name, typeSelectorProperty.Name,
                    typeSelectorProperty.PropertyType.Name);

                // level + 1 goes straight to the selected parser, so the nested fields log one
                // level deeper without a property-name line of their own.
                return (obj, stream, level) =>
                    parser.ParseObjectForSpecifier(typeSelectorProperty.GetValue(obj, null), stream, level + 1);
            }

            /// <summary>
            /// Fill fields take everything left in the stream, so any field after one finds no
            /// bytes remaining.
            /// </summary>
            private Func<object, DeSerializationStream, Int32, object> InitFillField(GenericParser parser,
                PropertyInfo property, FieldAttribute field)
            {
                if (property.PropertyType.IsArray)
                {
                    var elementType = property.PropertyType.GetElementType();
                    _logger.Debug("    field: {0} Type: {1}[]", property.Name, elementType.Name);

                    Func<Type, DeSerializationStream, Int32, object> elementParser;
                    if (elementType.GetTypeInfo().IsValueType)
                    {
                        elementParser = (obj, stream, level) => ParseValueType(elementType, stream, level, property);
                    }
                    else
                    {
                        elementParser = (obj, stream, level) => ParseObject(elementType, stream, level, parser,
                            property);
                    }

                    return (obj, stream, level) => ParseFillArray(stream, elementType, elementParser, level,
                        property);
                }
                if (property.PropertyType.Equals(typeof (string)))
                {
                    var encodingF = Encoding.GetEncoding(field.StringEncoding);
                    return (obj, stream, level) => ParseFillString(stream, level, property, encodingF);
                }

                throw new Exception("Invalid use of InitFillField (must be array or string)");
            }

            private Func<object, DeSerializationStream, Int32, object> InitFixedLengthField(GenericParser parser,
                PropertyInfo property, FieldAttribute field)
            {
                // Zero and negative lengths are rejected at setup, so a fixed array always has at
                // least one element slot.
                if (field.FieldLength <= 0)
                    throw new Exception("FixedLength array must have length of 1 or higher");

                if (property.PropertyType.IsArray)
                {
                    var elementType = property.PropertyType.GetElementType();
                    _logger.Debug("    field: {0} Type: {1}[{2}]", property.Name, elementType.Name, field.FieldLength);

                    Func<Type, DeSerializationStream, Int32, object> elementParser;
                    if (elementType.GetTypeInfo().IsValueType)
                    {
                        elementParser = (obj, stream, level) => ParseValueType(elementType, stream, level, property);
                    }
                    else
                    {
                        elementParser = (obj, stream, level) => ParseObject(elementType, stream, level, parser,
                            property);
                    }

                    return (obj, stream, level) => ParseFixedLengthArray(stream, elementType, elementParser,
                        level, property, field);
                }
                if (property.PropertyType.Equals(typeof (string)))
                {
                    var encodingF = Encoding.GetEncoding(field.StringEncoding);
                    return (obj, stream, level) => ParseFixedLengthString(stream, level, property, field,
                        encodingF);
                }

                throw new Exception("Invalid use of InitFixedLengthField (must be array or string)");
            }

            /// <summary>
            /// Logs the property name at the current level, then parses the nested object one level
            /// deeper through the registry.
            /// </summary>
            private object ParseObject(Type type, DeSerializationStream stream, Int32 level, GenericParser parser,
                PropertyInfo property)
            {
                _logger.Debug(level, string.Format("{0}:", property.Name));
                return parser.ParseObject(type, stream, level + 1);
            }

            private object ParseValueType(Type type, DeSerializationStream stream, Int32 level, PropertyInfo property)
            {
                object value = stream.ReadValueType(type, property.Name);
                _logger.Debug(level, string.Format("{0}:  {1}", property.Name, value));
                return value;
            }

            private object ParseFixedLengthArray(DeSerializationStream stream, Type elementType,
                Func<Type, DeSerializationStream, Int32, object> parseElement, Int32 level, PropertyInfo property,
                FieldAttribute field)
            {
                _logger.Debug(level, string.Format("{0}[{1}]:", property.Name, field.FieldLength));
                // An optional fixed array is skipped, left null, when too few bytes remain for all
                // its elements. Marshal.SizeOf gives a value element's size (an enum's is its
                // underlying type's); for example, 4 Int32 elements need 16 bytes. A parsable class
                // element counts as at least one byte. Nothing is consumed in that case.
                var elementSize = elementType.GetTypeInfo().IsEnum ? Marshal.SizeOf(Enum.GetUnderlyingType(elementType))
                    : elementType.GetTypeInfo().IsValueType ? Marshal.SizeOf(elementType) : 1;
                // Only an Optional field is skipped; a required one reads all its elements and
                // leaves short-stream handling to the element readers.
                if (field.Optional && stream.BytesLeft < (field.FieldLength)*elementSize)
                {
                    return null;
                }
                // Array.CreateInstance builds an array of the real element type, which SetValue
                // can assign to the property where an object[] would not fit, for example, an
                // Int32[] property.
                var array = Array.CreateInstance(elementType, field.FieldLength);
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(parseElement(elementType, stream, level + 1), i);
                }
                return array;
            }

            private object ParseFixedLengthString(DeSerializationStream stream, Int32 level, PropertyInfo property,
                FieldAttribute field, Encoding encoding)
            {
                string value = stream.ReadString(property.Name, encoding, field.FieldLength);
                _logger.Debug(level, string.Format("{0}:\"{1}\"", property.Name, value));
                return value;
            }

            private object ParseNLengthString(DeSerializationStream stream, Int32 level, Int32 lengthBytes,
                PropertyInfo property,
                Encoding encoding)
            {
                string value = stream.ReadVarString(property.Name, encoding, lengthBytes);
                _logger.Debug(level, string.Format("{0}:\"{1}\"", property.Name, value));
                return value;
            }

            private object ParseFillString(DeSerializationStream stream, Int32 level, PropertyInfo property,
                Encoding encoding)
            {
                string value = stream.ReadStringToEnd(property.Name, encoding);
                _logger.Debug(level, string.Format("{0}:\"{1}\"", property.Name, value));
                return value;
            }

            private object ParseZeroTerminatedString(DeSerializationStream stream, Int32 level, PropertyInfo property,
                Encoding encoding)
            {
                string value = stream.ReadZeroTerminatedString(property.Name, encoding);
                _logger.Debug(level, string.Format("{0}:\"{1}\"", property.Name, value));
                return value;
            }

            /// <summary>
            /// Reads the count as an unsigned value of lengthBytes bytes ahead of the elements. The
            /// count is checked against the bytes left before the cast to int and the allocation,
            /// treating each element as at least one byte. For example, a 2-byte prefix of 300 with
            /// 120 bytes left throws before any array is created.
            /// </summary>
            private object ParseNLengthArray(DeSerializationStream stream, Type elementType,
                Func<Type, DeSerializationStream, Int32, object> parseElement, Int32 lengthBytes, Int32 level,
                PropertyInfo property)
            {
                var rawLength = stream.ReadUInt64(String.Format("{0} Length",property.Name), lengthBytes);
                if (stream.BytesLeft < 0 || rawLength > (ulong) stream.BytesLeft)
                {
                    throw new Exception(string.Format("Length {0} of {1} exceeds the {2} bytes left",
                        rawLength, property.Name, stream.BytesLeft));
                }
                var length = (int) rawLength;
                var array = Array.CreateInstance(elementType, length);

                _logger.Debug(level, string.Format("{0}[{1}]:", property.Name, length));
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(parseElement(elementType, stream, level + 1), i);
                }
                return array;
            }

            /// <summary>
            /// Applies the same bound to lengths taken from a property: negative counts and counts
            /// above the bytes left are rejected before allocating.
            /// </summary>
            private object ParseArray(DeSerializationStream stream, Type elementType,
                Func<Type, DeSerializationStream, Int32, object> parseElement, Int32 length, Int32 level,
                PropertyInfo property)
            {
                if (length < 0 || length > stream.BytesLeft)
                {
                    throw new Exception(string.Format("Length {0} of {1} is invalid with {2} bytes left",
                        length, property.Name, stream.BytesLeft));
                }
                var array = Array.CreateInstance(elementType, length);
                _logger.Debug(level, string.Format("{0}[{1}]:", property.Name, length));
                for (int i = 0; i < array.Length; i++)
                {
                    array.SetValue(parseElement(elementType, stream, level + 1), i);
                }
                return array;
            }

            /// <summary>
            /// The element count is not known in advance, so elements are read until the stream is
            /// empty, collected in a list, and then copied into an array of the real element type
            /// so the property accepts it. An empty remainder yields a zero-length array rather
            /// than null.
            /// </summary>
            private object ParseFillArray(DeSerializationStream stream, Type elementType,
                Func<Type, DeSerializationStream, Int32, object> parseElement, Int32 level, PropertyInfo property)
            {
                var objectList = new List<object>();
                _logger.Debug(level, string.Format("{0}[]:", property.Name));
                while (stream.BytesLeft > 0)
                {
                    objectList.Add(parseElement(elementType, stream, level + 1));
                }

                var array = Array.CreateInstance(elementType, objectList.Count);
                for (var i = 0; i < array.Length; i++)
                {
                    array.SetValue(objectList[i], i);
                }
                return array;
            }
        }
    }
}
