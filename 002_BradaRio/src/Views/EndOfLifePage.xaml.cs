using System;
using System.Threading.Tasks;
using BradaRio.Translations;
using Services;
using Splat;
using Xamarin.Essentials;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class EndOfLifePage : ContentPage, IEnableLogger
    {
        /// <summary>
        /// Store link chosen once in the constructor and later opened by OpenBrowser.
        /// </summary>
        private string _storeUrl;
        public EndOfLifePage()
        {
            InitializeComponent();
            
            // EndOfLifeService comes from the Splat service locator, so it must be registered
            // before this page is created.
            var endOfLifeService = Locator.Current.GetService<EndOfLifeService>();
            LabelEndOfLife.Text = endOfLifeService.XamarinAppEndOfLifeMessage;
            
            if (endOfLifeService.EndOfLifeNearby)
            {
                LabelGetNewBradaRioApp.IsVisible = false;
                BtnCancel.IsVisible = true;
            }

            // This check runs after the EndOfLifeNearby check, so when both flags are true this
            // block wins: the new-app label shows and Cancel is hidden.
            if (endOfLifeService.EndOfLifeReached)
            {
                LabelGetNewBradaRioApp.IsVisible = true;
                BtnCancel.IsVisible = false;
            }
            
            // Every platform other than Android, iOS included, gets the Apple store link.
            _storeUrl = Device.RuntimePlatform == Device.Android ? 
                endOfLifeService.UrlToBradaRioPreviewAppinAndroidStore
                :
                endOfLifeService.UrlToBradaRioPreviewAppinAppleStore;
        }

        private async void BtnDownload_OnClicked(object sender, EventArgs e)
        {
            await OpenBrowser();
        }

        private async void BtnCancel_OnClicked(object sender, EventArgs e)
        {
            // Cancel is hidden once end of life is reached, so the page can be dismissed only
            // while it is merely near.
            await Navigation.PopModalAsync().ConfigureAwait(true);
        }
        
        public async Task OpenBrowser()
        {
            try
            {
                // Errors are logged and swallowed so they do not escape the async void click
                // handler that awaits this method.
                await Browser.OpenAsync(_storeUrl, BrowserLaunchMode.SystemPreferred);
            }
            catch (Exception ex)
            {
                // An unexpected error occured. No browser may be installed on the device.
                this.Log().Warn(ex,
                    "An unexpected error occured. No browser may be installed on the device");
            }
        }

        /// <summary>
        /// Returning true cancels the Android back button, so the user cannot dismiss the page that
        /// way.
        /// </summary>
        protected override bool OnBackButtonPressed()
        {
            return true;
        }
    }
}
