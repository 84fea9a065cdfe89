/*
 * Shows a language-specific web form in a WebView and moves the user on to the demo welcome page
 * once the loaded page shows the details were entered. The constructor checks connectivity first;
 * when offline it shows the error label and never sets the WebView source. The navigation handlers
 * toggle the spinner and error label, and after each successful load a script looks for a marker
 * element in the page. If it is found, a setting is stored and the welcome page is pushed.
 */
using System;
using System.Threading.Tasks;
using BradaRio.Services;
using BradaRio.ViewModels;
using BradaRio.Views;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.PlatformConfiguration;
using Xamarin.Forms.PlatformConfiguration.AndroidSpecific;
using Xamarin.Forms.Xaml;
using ContentPage = Xamarin.Forms.ContentPage;

namespace Views
{
    public partial class DemoEnterUserDetails 
    {
        public DemoEnterUserDetails()
        {
            InitializeComponent();
            // The error text is filled in up front, so it is ready both for the offline case below
            // and for a later failed navigation.
            errorMessage.Text = $"{BradaRio.Translations.Translations.Error}: {BradaRio.Translations.Translations.Message_PleaseCheckYourInternetConnection}";
   
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                errorMessage.IsVisible = true;
                return;
            }
            // Any language value other than the two listed falls through to the default form.
            switch (BradaRio.Translations.Translations.ThisLanguage)
            {
                case "Nederlands":
                    EnterUserDetails.Source = "https://go.demo-access.example/DemoAppAccessNL";
                    break;
                case "Deutsch":
                    EnterUserDetails.Source = "https://go.demo-access.example/DemoAppAccessDE";
                    break;
                default:
                    EnterUserDetails.Source = "https://go.demo-access.example/DemoAppAccessEN";
                    break;
            }
        }
        
        private void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            activityIndicator.IsRunning = true;
            errorMessage.IsVisible = false;
        }

        /// <summary>
        /// This runs after every successful navigation, including redirects inside the form, so the
        /// marker is checked on each page the WebView reaches.
        /// </summary>
        private async void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            activityIndicator.IsRunning = false;
            if (e.Result == WebNavigationResult.Success)
            {
                // check if status has the demoappdataentered
                var status = await HasUserEnteredDetails();
                    if (status)
                    {
                        await ProceedToDemo();
                    }
               
            }
            else
            {
                errorMessage.IsVisible = true;
            }
            
        }

        private async Task<bool> HasUserEnteredDetails()
        {
            var js = await EnterUserDetails.EvaluateJavaScriptAsync("document.getElementById('demoappdataentered');");
            // Only a null script result counts as not entered; any other returned value is taken
            // as the marker being present.
            if (js == null)
            {
                return false;
            } 
            return true;
        }

        private async Task ProceedToDemo()
        {
            var settingsService = Locator.Current.GetService<SettingsService>();
            // The flag is saved before the push, so it is already stored when the welcome page
            // opens.
            settingsService.SetSetting("SettingDemoUserHasDetailsEntered", true);
                  
            await Xamarin.Forms.Application.Current.MainPage.Navigation.PushAsync(new DemoWelcomePage()).ConfigureAwait(true);
                        
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Resize makes the Android keyboard shrink the layout instead of covering the form's
            // input fields.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Resize);
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Pan is restored on leaving, so other pages do not inherit the resize behaviour.
            Xamarin.Forms.Application.Current.On<Xamarin.Forms.PlatformConfiguration.Android>().UseWindowSoftInputModeAdjust(WindowSoftInputModeAdjust.Pan);
        }
    }
}
