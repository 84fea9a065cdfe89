/*
 * Builds a login page bound to a LoginViewModel with a hidden server switch on the logo. Ten taps,
 * each under a second after the previous one, prompt to change server, list AvailableApiUrls by
 * their first field and pass the chosen entry's second field to ChangeApiUrl.
 */
using System;
using System.Linq;
using System.Reactive.Linq;
using BradaRio.ViewModels;
using Xamarin.Forms;

namespace BradaRio.Views
{
    public partial class LoginPage : ContentPage
    {
        /// <summary>
        /// Starts at construction, so the first tap is timed against page creation.
        /// </summary>
        DateTime _previousTapTime;
        int _taps;

        public LoginViewModel ViewModel { get; set; }

        public LoginPage()
        {
            _previousTapTime = DateTime.UtcNow;

            ViewModel = new LoginViewModel();
            this.BindingContext = ViewModel;

            InitializeComponent();

            var gesture = new TapGestureRecognizer { Command = new Command(async () =>
            {
                var curTime = DateTime.UtcNow;
                var elapsedTime = curTime - _previousTapTime;

                _previousTapTime = curTime;

                if (elapsedTime < TimeSpan.FromSeconds(1))
                {
                    // The cap holds the count at 10, so each further quick tap shows the prompt
                    // again.
                    if (_taps < 10) { _taps++; }

                    if (_taps == 10)
                    {
                        var changeServer = await DisplayAlert(
                        Translations.Translations.ChangeServer,
                        Translations.Translations.ChangeServerContent,
                        Translations.Translations.Yes,
                        Translations.Translations.No);

                        if (changeServer)
                        {
                            var strings = ViewModel.AvailableApiUrls.Select(x => x.Item1).ToArray();

                            var newserver = await DisplayActionSheet(Translations.Translations.SelectBradarioUrl, Translations.Translations.Cancel, null, strings);

                            // Dismissing the sheet yields null or the Cancel label; both keep the
                            // current server.
                            if (newserver != null && newserver != Translations.Translations.Cancel)
                            {

                                (string, string, string) item = ViewModel.AvailableApiUrls.First(x => x.Item1 == newserver);

                                await ViewModel.ChangeApiUrl.Execute(item.Item2);
                            }
                        }
                    }
                }
                else
                {
                    // A slow tap starts a new streak that counts itself as the first tap.
                    _taps = 1;
                }
            })};

            // LogoImage comes from the XAML, so this must follow InitializeComponent.
            LogoImage.GestureRecognizers.Add(gesture);
        }


    }
}
