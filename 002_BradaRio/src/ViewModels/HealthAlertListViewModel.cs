/*
 * Configures an animal list limited to animals whose Alert carries a health alert date. It sets
 * the translated health-alert title and the list icon, and it points the explanation button at a
 * handler that sets Health as the demo popup alert type.
 */
using AndroidX.Lifecycle;
using BradaRio.Models;
using BradaRio.Views;
using ReactiveUI.Fody.Helpers;
using Xamarin.Forms;

namespace BradaRio.ViewModels
{
    public class HealthAlertListViewModel : BaseGenericAnimalListViewModel
    {
        /// <summary>
        /// Animals with a health alert that is not snoozed.
        /// </summary>
        public HealthAlertListViewModel(ModuleCollectionCarouselViewModel parentViewModel)
            : base(parentViewModel, model => model.Alert?.HealthAlertDateTime != null)
        {
            Title = Translations.Translations.HealthAlerts;
            Icon = "List.png";
            ExplanationTextButtonCommand = new Command(HandleDemoMode);
        }

        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }

        public override AlertType AlertType { get; protected set; } = AlertType.Health;

        private void HandleDemoMode()
        {
            // This only records which alert type the demo popup should show. It uses the same
            // Health value as AlertType.
            DemoPopupAlertType = AlertType.Health;
        }
    }
}
