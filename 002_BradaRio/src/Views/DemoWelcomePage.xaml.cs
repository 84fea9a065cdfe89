/*
 * Shows the demo's welcome page. When internet access is available, it embeds a YouTube video
 * chosen by the app language in a web view; otherwise it shows a translated error message. The
 * constructor builds the two HTML sources once. OnAppearing loads the video page and
 * OnDisappearing swaps in an empty one. The buttons go back, push the first company explanation
 * page, or skip by selecting the demo company through the authentication service resolved from
 * Splat's locator.
 */
using System;
using System.Threading.Tasks;
using BradaRio.Demo;
using BradaRio.Services;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    using Translations = BradaRio.Translations.Translations;

    public partial class DemoWelcomePage : ContentPage, IEnableLogger
    {
        /// <summary>
        /// Set only by the constructor and only when online, then reused on every appearance.
        /// </summary>
        private HtmlWebViewSource _htmlSourceWelcome;
        private HtmlWebViewSource _htmlSourceEmpty;

        public DemoWelcomePage()
        {
            InitializeComponent();

            errorMessage.Text = $"{Translations.Error}: {Translations.Message_PleaseCheckYourInternetConnection}";
            // Connectivity is checked once at construction, so regaining the network later does
            // not load the video.
            if (Connectivity.NetworkAccess == NetworkAccess.Internet)
            {
                errorMessage.IsVisible = false;
                string youtubeId;
                // Matches the exact language names, so any other language, such as English, falls
                // to the default video.
                switch (Translations.ThisLanguage)
                {
                    case "Nederlands":
                        youtubeId = "kf3ThiNE-Vs";
                        break;
                    case "Deutsch":
                        youtubeId = "26SSUz2wc9E";
                        break;
                    default:
                        youtubeId = "nLAHEw1n1sg";
                        break;
                }

                _htmlSourceWelcome = new HtmlWebViewSource
                {
                    Html =
                        $"<html><body><iframe class='youtube-player' type='text/html' width='100%' height='100%' src='https://www.youtube.be/embed/{youtubeId}?rel=0' frameborder='0'></body></html>",
                };
                _htmlSourceEmpty = new HtmlWebViewSource
                {
                    Html =
                        "<html><body></body></html>",
                };
            }
            else
            {
                errorMessage.IsVisible = true;
            }
        }

        protected override void OnDisappearing()
        {
            // Loading empty HTML unloads the embedded player when the page is left, rather than
            // leaving it on the hidden page.
            YoutubeView.Source = _htmlSourceEmpty;
            base.OnDisappearing();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            YoutubeView.Source = _htmlSourceWelcome;
        }

        private async void PreviousButton_OnClicked(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopAsync().ConfigureAwait(true);
        }

        private async void NextButton_OnClicked(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new DemoCompanyExplanationPage1()).ConfigureAwait(true);
        }


        private async void SkipButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Skip and Next are enabled again after a failed selection, and the warning is
                // logged.
                SkipButton.IsEnabled = false;
                // Both buttons are disabled before the await so repeated taps cannot start a
                // second company selection while one is running.
                NextButton.IsEnabled = false;

                var authenticationService = Locator.Current.GetService<IAuthenticationService>();

                // On success the buttons stay disabled. ConfigureAwait(false) lets the catch run
                // off the UI thread, so it re-enables the buttons through BeginInvokeOnMainThread.
                await authenticationService.SelectCompany(DemoState.Company).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                this.Log().Warn(ex, "Eddor during initial loading of data");
                Device.BeginInvokeOnMainThread(() =>
                {
                    SkipButton.IsEnabled = true;
                    NextButton.IsEnabled = true;
                });
            }

        }
    }
}
