/*
 * Mirrors the maintenance flag of the MaintenanceService from the locator in a bindable property,
 * updated whenever the service raises its change event.
 */
using ReactiveUI.Fody.Helpers;
using ReactiveUI;
using Services;
using Splat;

namespace BradaRio.ViewModels
{
    public class MaintenanceStatusBarViewModel : ReactiveObject
    {
        bool _ServersArenInMaintenenance;
        public bool ServersArenInMaintenenance { get => _ServersArenInMaintenenance; set => this.RaiseAndSetIfChanged(ref _ServersArenInMaintenenance, value); }

        public MaintenanceStatusBarViewModel()
        {
            var maintenanceService = Locator.Current.GetService<MaintenanceService>();
            // The view model never unsubscribes, so the handler stays attached for as long as the
            // service holds it.
            maintenanceService.OnMaintenanceChanged += MaintenanceService_OnMaintenanceChanged;
        }

        private void MaintenanceService_OnMaintenanceChanged(object sender, bool serversArenInMaintenenance)
        {
            this.ServersArenInMaintenenance = serversArenInMaintenenance;
        }
    }
}
