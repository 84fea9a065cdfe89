/*
 * Sends a sync request out to subscribers and waits for the work they register. Trigger gives
 * every OnTriggered handler one shared WaitUntilTasksEventArgs, whose task list the handlers add
 * to, and then awaits all of those tasks together. A connectivity listener set up in the
 * constructor calls Trigger whenever the network reports internet access.
 */
using BradaRio.Services;
using System;
using System.Threading.Tasks;
using Splat;
using Xamarin.Essentials;

namespace BradaRio.Services
{
    public class BackgroundSyncService : IBackgroundSyncService, IEnableLogger
    {
        public event EventHandler<WaitUntilTasksEventArgs> OnTriggered;

        public BackgroundSyncService()
        {
            SetupDetectReconnectingInternet();
        }

        public async Task Trigger()
        {
            // With no subscribers or no added tasks, WhenAll gets an empty set and finishes at
            // once; if any added task faults, the exception reaches the caller.
            var args = new WaitUntilTasksEventArgs();
            OnTriggered?.Invoke(this, args);
            await Task.WhenAll(args.WaitUntilTheseTasksFinishedSuccesfully).ConfigureAwait(false);
        }

        private void SetupDetectReconnectingInternet()
        {
            Connectivity.ConnectivityChanged += async (sender, args) =>
            {
                this.Log().Info($"Connectivity changed to {args.NetworkAccess}");
                if (args.NetworkAccess == NetworkAccess.Internet)
                {
                    this.Log().Info("Starting background task (due to reconnecting internet)");
                    // Goes through the locator so the registered instance runs; an exception here
                    // is caught and logged, since this is an async void handler.
                    try
                    {
                        await Splat.Locator.Current.GetService<IBackgroundSyncService>().Trigger().ConfigureAwait(false);
                        this.Log().Info("Background task finished (due to reconnecting internet)");
                    }
                    catch (Exception ex)
                    {
                        this.Log().Error($"Background task failed (due to reconnecting internet): {ex}");
                    }
                }
            };
        }
    }
}
