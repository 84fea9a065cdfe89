/*
 * Reads enums and nullable enums without failing on unknown input. Defined numbers and
 * case-insensitive names map to members. Anything else becomes null for a nullable target, or a
 * fallback value otherwise. The attribute on an enum supplies that fallback; without it, the
 * member named Unknown (in any case) is used, or else the first name Enum.GetNames returns. Values
 * are written as their names.
 */
using System;
using System.Linq;
using System.Reflection;
using Newtonsoft.Json;

namespace BradaRio.JsonConverters
{
    internal class TolerantStringEnumConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            Type t = IsNullableType(objectType) ? Nullable.GetUnderlyingType(objectType) : objectType;
            return t.IsEnum;
        }

        public override object ReadJson(JsonReader reader, Type objectType, object existingValue, JsonSerializer serializer)
        {
            bool isNullable = IsNullableType(objectType);
            Type enumType = isNullable ? Nullable.GetUnderlyingType(objectType) : objectType;
            string[] names = Enum.GetNames(enumType);
            var defaultValueAttribute = (TolerantStringEnumConvertDefaultValueAttribute) enumType.GetCustomAttribute(typeof(TolerantStringEnumConvertDefaultValueAttribute));
            // The fallback is worked out on every read, even for nullable targets that never use
            // it.
            var defaultValue = defaultValueAttribute?.Value ?? Enum.Parse(enumType, names.FirstOrDefault(n => string.Equals(n, "Unknown", StringComparison.OrdinalIgnoreCase)) ?? names.First());

            switch (reader.TokenType)
            {
                case JsonToken.Integer:
                {
                    var value = Convert.ToInt32(reader.Value);
                    var values = (int[]) Enum.GetValues(enumType);

                    // An integer is accepted only if it is a defined value, so 7 for an enum with
                    // values 0 to 3 falls through to the fallback.
                    if (values.Contains(value))
                    {
                        return Enum.Parse(enumType, value.ToString());
                    }
                }
                    break;
                case JsonToken.String:
                {
                    var enumText = reader.Value.ToString();
                    if (!string.IsNullOrEmpty(enumText))
                    {
                        // Matching ignores case, so "heat" matches a member named Heat; an empty
                        // string goes straight to the fallback.
                        var value = names.FirstOrDefault(n => string.Equals(n, enumText, StringComparison.OrdinalIgnoreCase));
                        if (value != null)
                        {
                            return Enum.Parse(enumType, value);
                        }
                    }
                }
                    break;
            }
            
            return isNullable ? null : defaultValue;
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            writer.WriteValue(value.ToString());
        }

        static bool IsNullableType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof (Nullable<>);
        }
    }

    [AttributeUsageAttribute(AttributeTargets.Enum)]
    public class TolerantStringEnumConvertDefaultValueAttribute : Attribute
    {
        /// <summary>
        /// The value is returned unchanged as the deserialized result, so it is expected to be a
        /// member of the annotated enum.
        /// </summary>
        public TolerantStringEnumConvertDefaultValueAttribute(object value)
        {
            Value = value;
        }

        public object Value { get; }
    }
}
