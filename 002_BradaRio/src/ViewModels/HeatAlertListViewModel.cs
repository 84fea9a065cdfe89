using AndroidX.Lifecycle;
using BradaRio.Models;
using BradaRio.Views;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// Animals with a heat alert that is not snoozed; the fourth column shows the days since the
    /// last insemination.
    /// </summary>
    public class HeatAlertListViewModel : BaseAnimalListViewModel
    {
        public HeatAlertListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, model => model.Alert?.HeatAlertDateTime != null)
        {
            Title = Translations.Translations.HeatAlerts;
            Icon = "List.png";
            ExplanationTextButtonCommand = new Command(HandleDemoMode);
        }

        public override AnimalListFieldType FirstField { get; protected set; } = AnimalListFieldType.FertilityState;
        public override AnimalListFieldType SecondField { get; protected set; } = AnimalListFieldType.DaysInMilking;
        public override AnimalListFieldType ThirdField { get; protected set; } = AnimalListFieldType.LactationNumber;
        public override AnimalListFieldType FourthField { get; protected set; } = AnimalListFieldType.DaysSinceLastInseminationDate;

        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }

        public override AlertType AlertType { get; protected set; } = AlertType.Heat;

        /// <summary>
        /// Marks the demo popup as a heat alert.
        /// </summary>
        private void HandleDemoMode()
        {
            DemoPopupAlertType = AlertType.Heat;
        }
    }
}
