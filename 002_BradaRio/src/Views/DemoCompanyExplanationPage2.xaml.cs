/*
 * Second page of the demo explanation. It shows a dairy-wheel image chosen by the current
 * language. Its buttons step back, push the third page, or skip ahead by selecting the demo
 * company through an authentication service resolved from the Splat locator.
 */
using BradaRio.Demo;
using BradaRio.Services;
using Splat;
using System;
using Xamarin.Forms;

namespace BradaRio.Views
{
    public partial class DemoCompanyExplanationPage2 : ContentPage, IEnableLogger
    {
        public DemoCompanyExplanationPage2()
        {
            InitializeComponent();

            // A language other than the two named below, or a null one, falls to the default case
            // and gets the English image.
            switch (Translations.Translations.ThisLanguage)
            {
                case "Nederlands":
                    DemoDairywheel.Source = "demoDairywheel_nl.png";
                    break;

                case "Deutsch":
                    DemoDairywheel.Source = "demoDairywheel_de.png";
                    break;

                default:
                    DemoDairywheel.Source = "demoDairywheel_en.png";
                    break;
            }
        }

        private async void PreviousButton_OnClicked(object sender, EventArgs e)
        {
            // ReSharper disable once PossibleNullReferenceException
            await Application.Current.MainPage.Navigation.PopAsync().ConfigureAwait(true);
        }

        private async void NextButton_OnClicked(object sender, EventArgs e)
        {
            // ReSharper disable once PossibleNullReferenceException
            await Application.Current.MainPage.Navigation.PushAsync(new DemoCompanyExplanationPage3()).ConfigureAwait(true);
        }

        private async void SkipButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Both buttons are disabled before the selection starts, so they cannot be tapped
                // again while it runs.
                SkipButton.IsEnabled = false;
                NextButton.IsEnabled = false;
                var authenticationService = Locator.Current.GetService<IAuthenticationService>();
                await authenticationService.SelectCompany(DemoState.Company).ConfigureAwait(false);
            }
            catch (Exception exception)
            {
                // The exception is only logged as a warning and not rethrown from this async void
                // handler.
                this.Log().Warn(exception, "Eddor during initial loading of data");
            }
        }
    }
}
