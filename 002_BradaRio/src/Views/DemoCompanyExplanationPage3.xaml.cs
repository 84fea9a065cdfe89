/*
 * Final page of a demo company walkthrough: Previous pops back through the main page's navigation
 * stack, while Done asks the authentication service to select the demo company and logs any
 * failure.
 */
using System;
using BradaRio.Demo;
using Splat;
using Xamarin.Forms;
using BradaRio.Services;

namespace BradaRio.Views
{

    public partial class DemoCompanyExplanationPage3 : ContentPage, IEnableLogger
    {
        public DemoCompanyExplanationPage3()
        {
            InitializeComponent();
        }

        private async void PreviousButton_OnClicked(object sender, EventArgs e)
        {
            await Application.Current.MainPage.Navigation.PopAsync();
        }

        private async void DoneButton_OnClicked(object sender, EventArgs e)
        {
            try
            {
                // Disabled before awaiting so repeated taps cannot start a second selection.
                DoneButton.IsEnabled = false;
                await Locator.Current.GetService<IAuthenticationService>().SelectCompany(Demo.DemoState.Company).ConfigureAwait(false);
                
            }
            catch (Exception exception)
            {
                // Caught here because an exception escaping an async void handler would not reach
                // any caller.
                this.Log().Warn(exception, "Eddor during initial loading of data");
            }
        }
    }   }
