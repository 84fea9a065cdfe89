/*
 * Page of a demo-company walkthrough that moves through the app's navigation stack: Previous pops
 * back, Next pushes the second page with animation, and Skip selects the demo company directly
 * through the authentication service resolved from Splat's locator.
 */
using System;
using BradaRio.Demo;
using BradaRio.Services;
using Splat;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DemoCompanyExplanationPage1 : ContentPage, IEnableLogger
    {
        public DemoCompanyExplanationPage1()
        {
            InitializeComponent();
        }

        private async void PreviousButton_OnClicked(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopAsync().ConfigureAwait(true);
        }

        private async void NextButton_OnClicked(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PushAsync(new DemoCompanyExplanationPage2(), true).ConfigureAwait(true);
        }

        private async void SkipButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Both buttons are disabled before the await, so repeated taps cannot start a
                // second selection.
                SkipButton.IsEnabled = false;
                NextButton.IsEnabled = false;
                var authenticationService = Locator.Current.GetService<IAuthenticationService>();
                await authenticationService.SelectCompany(DemoState.Company).ConfigureAwait(false);
            }
            catch (Exception ex)
            {
                // Failures are logged as warnings and swallowed, since an async void handler has
                // no caller to catch them.
                this.Log().Warn(ex, "Eddor during initial loading of data");
            }
        }
    }
}
