/*
 * Shows the maintenance page from MaintenanceService in a WebView, with a spinner while it loads
 * and an error label for failed loads or missing internet. Both services are resolved from Splat's
 * locator, so they must be registered before the page is created.
 */
using System;
using BradaRio.Core.Interfaces;
using Services;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class MaintenancePage : ContentPage
    {
        public MaintenancePage()
        {
            var maintenanceService = Locator.Current.GetService<MaintenanceService>();
            var _apiBaseUrlService = Locator.Current.GetService<IApiBaseUrlService>();
            InitializeComponent();


            errorMessage.Text = BradaRio.Translations.Translations.Error + ": " + BradaRio.Translations.Translations.Message_PleaseCheckYourInternetConnection;
            // Without internet the WebView source is never set, so the error label stays visible
            // over an empty view.
            if (Connectivity.NetworkAccess != NetworkAccess.Internet)
            {
                errorMessage.IsVisible = true;
                return;
            }
            var url = _apiBaseUrlService.IgnoreSsl ? maintenanceService.MaintenancePageUrl.Replace("https", "http") : maintenanceService.MaintenancePageUrl;
            WebViewMaintenancePage.Source = url;
        }

        void webviewNavigating(object sender, WebNavigatingEventArgs e)
        {
            activityIndicator.IsRunning = true;
            errorMessage.IsVisible = false;
        }

        void webviewNavigated(object sender, WebNavigatedEventArgs e)
        {
            activityIndicator.IsRunning = false;
            // Any result other than Success shows the error label, and the next navigation start
            // hides it again.
            if (e.Result != WebNavigationResult.Success)
            {
                errorMessage.IsVisible = true;
            }
        }
    }
}
