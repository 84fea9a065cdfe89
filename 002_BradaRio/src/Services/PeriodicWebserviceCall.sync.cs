/*
 * Forces a sync that ignores the cooldown. It deletes the stored sync timestamps so the
 * can-execute check sees no LastSync and fullSync fetches devices completely, then runs the
 * incremental command if it can execute.
 */
using System;
using System.Reactive;
using System.Reactive.Linq;
using System.Reactive.Subjects;
using System.Threading.Tasks;
using Akavache;
using Splat;

namespace BradaRio.Services
{
    public partial class PeriodicWebserviceCall
    {
        private async Task<bool> resetAndSync(IObservable<bool> incrementalSyncCanExecute, Subject<Unit> incrementalSyncIsExecutingProxy)
        {
            await BlobCache.UserAccount.Invalidate("LastSync");
            await BlobCache.UserAccount.Invalidate("LastAnimalsSync");
            await BlobCache.UserAccount.Invalidate("LastDevicesSync");

            this.Log().Info("Forcing to re-evaluate incrementalSyncCanExecute");

            // Subscribes before pushing the proxy so the fresh evaluation is not missed, and waits
            // for its first result. The brief delay comes before CanExecute is read.
            var tcs = new TaskCompletionSource<bool>();
            var subscription = incrementalSyncCanExecute.Subscribe(__ => tcs.TrySetResult(true));
            incrementalSyncIsExecutingProxy.OnNext(Unit.Default);

            await tcs.Task;
            await Task.Delay(50);

            subscription.Dispose();

            this.Log().Info($"IncrementalSyncCommand.IsExecuting = {await IncrementalSyncCommand.IsExecuting.FirstAsync()}");

            if (await IncrementalSyncCommand.CanExecute.FirstAsync())
            {
                this.Log().Info("IncrementalSyncCommand.CanExecute is true");
                var result = await IncrementalSyncCommand.Execute();

                return result;
            }
            else
            {
                // Returns false when the command is unavailable, for example because a sync is
                // already running.
                this.Log().Info("IncrementalSyncCommand.CanExecute is false");
                return false;
            }
        }
    }
}
