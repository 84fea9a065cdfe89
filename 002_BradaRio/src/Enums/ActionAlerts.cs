/*
 * Actions that can be taken on an alert, each with a label looked up in Translations by resource
 * name; Delete is shown with the Remove text.
 */
using BradaRio.Utilities;
using BradaRio.Translations;

namespace BradaRio.Enums
{
    public enum ActionAlerts
    {
        [LocalizedDescription(typeof(Translations.Translations), "Remove")]
        Delete,

        [LocalizedDescription(typeof(Translations.Translations), "Snooze")]
        Snooze,

        [LocalizedDescription(typeof(Translations.Translations), "Reactivate")]
        Reactivate
    }
}
