using AndroidX.Lifecycle;
using BradaRio.Models;
using BradaRio.Views;
using ReactiveUI.Fody.Helpers;

namespace BradaRio.ViewModels
{
    /// <summary>
    /// Health alert list; the column layout comes from the base class, and only the alert type is
    /// set here.
    /// </summary>
    public class HealthAlertListViewModel : BaseGenericAnimalListViewModel
    {
        [Reactive]
        public override string Title { get; set; }

        [Reactive]
        public override string Icon { get; set; }

        public override AlertType AlertType { get; protected set; } = AlertType.Health;

        private void HandleDemoMode()
        {
            DemoPopupAlertType = AlertType.Health;
        }
    }
}
