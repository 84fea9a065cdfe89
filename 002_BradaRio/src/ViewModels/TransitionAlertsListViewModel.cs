using AndroidX.Lifecycle;
using BradaRio.Models;
using BradaRio.Views;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// Animals with a transition alert that is not snoozed, with the generic columns.
    /// </summary>
    public class TransitionAlertsListViewModel : BaseGenericAnimalListViewModel
    {
        public TransitionAlertsListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, model => model.TransitionAlert?.LastAlertDate != null)
        {
            Title = Translations.Translations.TransitionAlerts;
            Icon = "List.png";
            ExplanationTextButtonCommand = new Command(HandleDemoMode);
        }

        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }

        public override AlertType AlertType { get; protected set; } = AlertType.TransitionAlert;

        /// <summary>
        /// Marks the demo popup as a transition alert.
        /// </summary>
        private void HandleDemoMode()
        {
            DemoPopupAlertType = AlertType.TransitionAlert;
        }
    }
}
