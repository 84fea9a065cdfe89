/*
 * Builds the settings page through a single shared factory that resolves the authorization service
 * from the Splat locator on first access.
 */
using System.Threading.Tasks;

using BradaRio.Services;
using BradaRio.Views;
using Splat;
using Xamarin.Forms;

namespace BradaRio.Utilities
{
    public class SettingsPageFactory
    {
        private readonly IAuthorizationService _authorizationService;

        private static SettingsPageFactory _instance;

        public async Task<ContentPage> GetSettingsPage()
        {
            // With no await inside, this runs synchronously and returns a completed task; each
            // call builds a new page.
            return new SettingsPage(this._authorizationService);
        }


        /// <summary>
        /// The service is resolved once, when Current is first read, and reused for every later
        /// page.
        /// </summary>
        public static SettingsPageFactory Current => _instance ?? (_instance = new SettingsPageFactory(Locator.Current.GetService<IAuthorizationService>()));

        private SettingsPageFactory(IAuthorizationService authorizationService)
        {
            this._authorizationService = authorizationService;
        }
    }
}
