/*
 * Lists alert kinds, from None and Any to specific categories.
 */
using DynamicData.Binding;

namespace BradaRio.Views
{
    public enum AlertType
    {
        None,
        Any,
        Heat,
        Health,
        HealthV2,
        TransitionAlert,
        Group
    }
}
