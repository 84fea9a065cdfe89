/*
 * Gets display text for a CowEvent from the Translations property named CowEvent_ plus the member
 * name, or uses the member name itself when that property is missing or returns null.
 */
using System.Reflection;
using BradaRio.Enums;
using BradaRio.Translations;

namespace BradaRio.Helpers
{
    public static class CowEventsExtensions
    {
        public static string ToLocalizedString(this CowEvent cowEvent)
        {
            var translationProjectType = typeof(Translations.Translations);
            var propertyInfo = translationProjectType.GetProperty("CowEvent_" + cowEvent.ToString());

            return (string) propertyInfo?.GetValue(null) ?? cowEvent.ToString();
        }
    }
}
