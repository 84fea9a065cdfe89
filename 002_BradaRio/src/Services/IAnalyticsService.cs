/*
 * Tracks named events with key–value fields and sets the tracked user id.
 */
using BradaRio.Utilities;
using Xamarin.Forms;

namespace BradaRio.Services
{
    public interface IAnalyticsService
    {
        void Track(string name, params (string key, string value)[] fields);

        void SetUserId();
    }
}
