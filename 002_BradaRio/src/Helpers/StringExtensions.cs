/*
 * Resolves a key to the string value of a same-named public static property on a type, such as
 * Descriptions, falling back to the key itself.
 */
using System;
using BradaRio.Fonts;
using BradaRio.Translations;

namespace BradaRio.Helpers
{
    public static class StringExtensions
    {
        public static string LookupStaticPropertyValue(this string key, Type type)
        {
            var propertyInfo = type.GetProperty(key);
            return (string)propertyInfo?.GetValue(null) ?? key;
        }

        public static string LookupDescriptionValue(this string key)
        {
            return key.LookupStaticPropertyValue(typeof(Descriptions));
        }

    }
}
