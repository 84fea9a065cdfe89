/*
 * A Newtonsoft converter for DateTime, but not DateTime?, that reads JSON strings as UTC and
 * writes values back as local time without an offset.
 */
using Newtonsoft.Json;
using System;
using System.Globalization;
using BradaRio.Utilities;

namespace BradaRio.JsonConverters
{
    public class LocalDateTimeConverter : JsonConverter
    {
        public override bool CanConvert(Type objectType)
        {
            return objectType == typeof(DateTime);
        }

        public override object ReadJson(JsonReader reader,
            Type objectType, object existingValue, JsonSerializer serializer)
        {
            switch (reader.TokenType)
            {
                case JsonToken.String:
                    var str = reader.Value.ToString();
                    // AssumeLocal treats a string without an offset as device local time, and
                    // AdjustToUniversal converts the result to UTC.
                    var dateTime = DateTime.Parse(str, CultureInfo.InvariantCulture,
                        DateTimeStyles.AssumeLocal | DateTimeStyles.AdjustToUniversal);
                    return dateTime;
                default:
                    // Any other token, including JSON null, throws.
                    throw new FormatException();
            }
        }

        public override void WriteJson(JsonWriter writer, object value, JsonSerializer serializer)
        {
            // The "s" format gives yyyy-MM-ddTHH:mm:ss with no fraction and no zone, so sub-second
            // parts are dropped.
            var result = ((DateTime) value).ToLocalTimeWrapper().ToString("s");
            writer.WriteValue(result);
        }

        private static bool IsNullableType(Type t)
        {
            return t.IsGenericType && t.GetGenericTypeDefinition() == typeof (Nullable<>);
        }
    }
}
