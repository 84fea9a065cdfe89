/*
 * Sets up the transition-alert variant of the animal list. The base class gets a predicate that
 * keeps animals whose TransitionAlert has a last alert date, and the field slot overrides choose
 * the columns. The constructor assigns the translated title and list icon, and it points the
 * explanation button at a handler that selects TransitionAlert as the demo popup type.
 */
using AndroidX.Lifecycle;
using BradaRio.Models;
using BradaRio.Views;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// Transition alert list, showing the lactation number and the days in milk.
    /// </summary>
    public class TransitionAlertsListViewModel : BaseGenericAnimalListViewModel
    {
        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }

        /// <summary>
        /// Only the second and third slots are filled; None leaves the first and fourth empty.
        /// </summary>
        public override AnimalListFieldType FirstField { get; protected set; } = AnimalListFieldType.None;
        public override AnimalListFieldType SecondField { get; protected set; } = AnimalListFieldType.LactationNumber;
        public override AnimalListFieldType ThirdField { get; protected set; } = AnimalListFieldType.DaysInMilking;
        public override AnimalListFieldType FourthField { get; protected set; } = AnimalListFieldType.None;

        public override AlertType AlertType { get; protected set; } = AlertType.TransitionAlert;

        /// <summary>
        /// Animals whose alert is not snoozed: snoozing clears its date (ResetSnoozedAlerts).
        /// </summary>
        public TransitionAlertsListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, model => model.TransitionAlert?.LastAlertDate != null)
        {
            // Title and Icon are reactive, so setting them here notifies any bound view.
            Title = Translations.Translations.TransitionAlerts;
            Icon = "List.png";
            ExplanationTextButtonCommand = new Command(HandleDemoMode);
        }

        private void HandleDemoMode()
        {
            // This uses the same value as AlertType, so the demo popup matches this list's alert
            // type.
            DemoPopupAlertType = AlertType.TransitionAlert;
        }
    }
}
