/*
 * Alert severities ordered from Normal to VeryIll, with NoMovement last. Each value's display text
 * comes from a Translations member named through nameof, so Normal shows as None, Upcoming as
 * Potential, and InHeat uses the heat event text.
 */
namespace BradaRio.Enums
{
    using Translations;
    using Utilities;

    public enum AlertLevel
    {
        [LocalizedDescription(typeof(Translations), nameof(Translations.None))]
        Normal,
        [LocalizedDescription(typeof(Translations), nameof(Translations.Potential))]
        Upcoming,
        [LocalizedDescription(typeof(Translations), nameof(Translations.Suspect))]
        Suspect,
        [LocalizedDescription(typeof(Translations), nameof(Translations.CowEvent_Heat))]
        InHeat,
        [LocalizedDescription(typeof(Translations), nameof(Translations.Sick))]
        Ill,
        [LocalizedDescription(typeof(Translations), nameof(Translations.VerySick))]
        VeryIll,

        [LocalizedDescription(typeof(Translations), nameof(Translations.NoMovement))]
        NoMovement
    }
}
