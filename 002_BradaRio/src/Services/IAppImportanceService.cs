/*
 * Exposes one read-only flag for whether the app is in the foreground.
 */
namespace BradaRio.Services
{
    internal interface IAppImportanceService
    {
        bool IsAppInForeground { get;  }
    }
}
