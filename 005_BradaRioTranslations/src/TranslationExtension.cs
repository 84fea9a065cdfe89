/*
 * Supplies a string extension that returns a fallback in place of a blank translation.
 */
namespace BradaRio.Translations
{
    public static class TranslationExtension
    {
        public static string IfEmptyFallBackTo(this string translation, string fallback)
        {
            // Null and whitespace-only text like "  " also count as blank.
            if (string.IsNullOrWhiteSpace(translation))
            {
                return fallback;
            }
            else
            {
                return translation;
            }
        }
    }
}
