/*
 * Exposes an awaitable Trigger method and an OnTriggered event carrying WaitUntilTasksEventArgs
 * for background synchronization.
 */
using Akavache;
using Splat;
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;

namespace BradaRio.Services
{
    public interface IBackgroundSyncService
    {
        event EventHandler<WaitUntilTasksEventArgs> OnTriggered;

        Task Trigger();
    }   
}
