/*
 * Fetches the end-of-life status from the API, stores it in read-only properties, and shows
 * EndOfLifePage as a modal when the end is near or has been reached. _nextShowTime limits the
 * prompt to at most once per 24 hours on each instance. The page is pushed on the UI thread
 * because the code after the fetch may continue elsewhere after ConfigureAwait(false).
 */
using System;
using System.Threading.Tasks;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Views;
using Splat;
using Xamarin.Forms;

namespace Services
{
    public class EndOfLifeService : IEnableLogger
    {
        private DateTime? _nextShowTime;

        public bool EndOfLifeNearby { get; private set; }

        public bool EndOfLifeReached { get; private set; }

        public string UrlToBradaRioPreviewAppinAndroidStore { get; private set; }
        public string UrlToBradaRioPreviewAppinAppleStore { get; private set; }
        public string XamarinAppEndOfLifeMessage { get; private set; }

        public EndOfLifeService()
        {
        }

        public async Task CheckEndOfLifeStatusAsync(IBradaRioApiServiceFactory service)
        {
            EndOfLifeDto info;
            var lang = BradaRio.Translations.Translations.ThisLanguage;
            // The language display name maps to the code sent to the API; any other value,
            // including null, falls back to "en".
            string language = lang switch
            {
                "Nederlands" => "nl",
                "Deutsch" => "de",
                _ => "en",
            };
            // The first await resolves the API client from the factory, and the second awaits the
            // status call itself.
            info = await(await service.GetInstance()).GetEndOfLifeStatus(language).ConfigureAwait(false);

            EndOfLifeNearby = info.EndOfLifeNearby;
            EndOfLifeReached = info.EndOfLifeReached;
            UrlToBradaRioPreviewAppinAndroidStore = info.UrlToBradaRioPreviewAppinAndroidStore;
            UrlToBradaRioPreviewAppinAppleStore = info.UrlToBradaRioPreviewAppinAppleStore;
            XamarinAppEndOfLifeMessage = info.XamarinAppEndOfLifeMessage;


            if (EndOfLifeNearby || EndOfLifeReached)
            {
                // On the first check, or once 24 hours have passed since the last prompt, the
                // prompt is shown and the next allowed time moves a day ahead.
                if (!_nextShowTime.HasValue || _nextShowTime.Value < DateTime.UtcNow)
                {
                    ShowEndOfLifeNearby();
                    _nextShowTime = DateTime.UtcNow.AddDays(1);
                }
            }
        }

        private void ShowEndOfLifeNearby()
        {
            Device.BeginInvokeOnMainThread(async () =>
            {
                // The prompt appears only when the main page is a MasterDetailHomePage; otherwise
                // it is skipped, although _nextShowTime has already been advanced.
                if ((Application.Current.MainPage as MasterDetailHomePage) is not MasterDetailHomePage masterDetailHomePage) return;

                // Closes the flyout first, so the modal is not opened behind an open menu.
                masterDetailHomePage.IsPresented = false;

                // Show the new screen as a modal form
                await masterDetailHomePage.Detail.Navigation.PushModalAsync(new EndOfLifePage()).ConfigureAwait(true);
            });
        }
    }
}
