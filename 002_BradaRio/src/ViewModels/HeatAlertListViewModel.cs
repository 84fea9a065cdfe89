/*
 * Defines the heat-alert variant of the animal list. The base class receives a predicate that
 * keeps only animals whose Alert has a heat alert date, and the overridden field slots choose
 * which columns carry data. The constructor sets the translated title and icon, and it binds the
 * explanation button to a handler that marks Heat as the demo popup type.
 */
using AndroidX.Lifecycle;
using BradaRio.Models;
using BradaRio.Views;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// Heat alert list on BaseAnimalListViewModel, showing the lactation number and the last
    /// fertility event.
    /// </summary>
    public class HeatAlertListViewModel : BaseAnimalListViewModel
    {
        /// <summary>
        /// The first and fourth slots are None, so the lactation number and fertility state are the
        /// only filled columns.
        /// </summary>
        public override AnimalListFieldType FirstField { get; protected set; } = AnimalListFieldType.None;
        public override AnimalListFieldType SecondField { get; protected set; } = AnimalListFieldType.LactationNumber;
        public override AnimalListFieldType ThirdField { get; protected set; } = AnimalListFieldType.FertilityState;
        public override AnimalListFieldType FourthField { get; protected set; } = AnimalListFieldType.None;

        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }

        public override AlertType AlertType { get; protected set; } = AlertType.Heat;

        /// <summary>
        /// Animals whose alert is not snoozed: snoozing clears its date (ResetSnoozedAlerts).
        /// </summary>
        public HeatAlertListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, model => model.Alert?.HeatAlertDateTime != null)
        {
            // Title and Icon are reactive, so these assignments raise change notifications for
            // bound views.
            Title = Translations.Translations.HeatAlerts;
            Icon = "List.png";
            ExplanationTextButtonCommand = new Command(HandleDemoMode);
        }

        private void HandleDemoMode()
        {
            // This only sets the demo popup type, using the same Heat value as AlertType above.
            DemoPopupAlertType = AlertType.Heat;
        }
    }
}
