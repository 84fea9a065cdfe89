using Evvazo.Common.Utilities;
using BradaRio.SharedModels;
using BradaRio.Utilities;
using Xamarin.Forms;
using ISharedAnalyticsService = BradaRio.SharedServices.IAnalyticsService;

namespace BradaRio.Services
{
    /// <summary>
    /// fields are name/value pairs attached to the tracked event.
    /// </summary>
    public interface IAnalyticsService
    {
        void Track(string name, params (string, string)[] fields);

        /// <summary>
        /// Takes no argument, so the user identity must come from state held elsewhere.
        /// </summary>
        void SetUserId();
    }
}
