using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Splat;

namespace BradaRio.Services
{
    /// <summary>
    /// Runs the incremental sync whenever the background sync is triggered and a company is
    /// selected; the sync's own cooldown decides whether it fetches.
    /// </summary>
    public class DataSyncService : IEnableLogger
    {
        private readonly IAuthenticationService _authenticationService;

        public event EventHandler OnSynchronized;

        public DataSyncService(IBackgroundSyncService backgroundSyncService, IAuthenticationService authenticationService)
        {
            _authenticationService = authenticationService;
            backgroundSyncService.OnTriggered += (sender, args) => args.WaitUntilTheseTasksFinishedSuccesfully.Add(Synchronize());
        }

        private async Task Synchronize()
        {
            if (!_authenticationService.IsCompanySelected)
            {
                return;
            }

            var webserviceCall = Locator.Current.GetService<PeriodicWebserviceCall>();
            if (await webserviceCall.IncrementalSyncCommand.CanExecute.FirstAsync() && await webserviceCall.IncrementalSyncCommand.Execute())
            {
                this.Log().Info("Data synchronized");
                OnSynchronized?.Invoke(this, EventArgs.Empty);
            }
        }
    }
}
