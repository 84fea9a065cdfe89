/*
 * Settings page for push notifications that builds its view model from the given authorization
 * service and binds to it. It reloads the data each time the page appears and saves it each time
 * the page disappears. Button handlers forward to the view model to open Android notification
 * settings, either general or for one named channel.
 */
using System;
using System.Threading.Tasks;
using BradaRio.Services;
using BradaRio.ViewModels;
using Xamarin.Forms;

namespace BradaRio.Views
{
    public partial class PushNotificationSettingsPage : ContentPage
    {
        public PushNotificationSettingsViewModel ViewModel { get; set; }

        public PushNotificationSettingsPage(IAuthorizationService authorizationService)
        {
            ViewModel = new PushNotificationSettingsViewModel(authorizationService);

            // Set before InitializeComponent so the XAML bindings resolve against this view model
            // as they are created.
            BindingContext = ViewModel;

            InitializeComponent();
            // groupsList exists only after InitializeComponent, so the template is assigned here.
            groupsList.ItemTemplate = CreateItemTemplate();

            scrollView.LayoutChanged += scrollView_LayoutChanged;
        }

        private void scrollView_LayoutChanged(object sender, EventArgs e)
        {
            // Every layout change schedules, 500 ms later, a write of the current time text to
            // ViewModel.Xamarin5Hack.
            Task.Delay(TimeSpan.FromMilliseconds(500)).ContinueWith(_ =>
            {
                string value;
                ViewModel.Xamarin5Hack = value = DateTime.Now.ToString();
                return value;
            });
        }

        /// <summary>
        /// async void, so the page does not wait for Save to finish.
        /// </summary>
        protected override async void OnDisappearing()
        {
            await ViewModel.Save().ConfigureAwait(true);
        }

        protected override void OnAppearing()
        {
            ViewModel.RefreshData();
        }

        private void SoundButton_OnClicked(object sender, EventArgs e)
        {
            // Opens the general settings rather than a single channel's.
            ViewModel.ShowAndroidNotificationSettings();
        }

        private void HeatButton_OnClicked(object sender, EventArgs e)
        {
            // Each channel button passes its own fixed channel id string.
            ViewModel.ShowAndroidNotificationChannelSettings(
                "notificatonChannelHeat"
            );
        }

        private void HealthButton_OnClicked(object sender, EventArgs e)
        {
            ViewModel.ShowAndroidNotificationChannelSettings(
                "notificatonChannelHealth"
            );
        }

        private void GroupAlertsButton_OnClicked(object sender, EventArgs e)
        {
            ViewModel.ShowAndroidNotificationChannelSettings(
                "notificatonChannelGroupAlerts"
            );
        }

        private void TransitionAlertsButton_OnClicked(object sender, EventArgs e)
        {
            ViewModel.ShowAndroidNotificationChannelSettings(
                "notificatonChannelTransitionAlerts"
            );
        }

        private void SystemButton_OnClicked(object sender, EventArgs e)
        {
            ViewModel.ShowAndroidNotificationChannelSettings(
                "notificatonChannelSystem"
            );
        }
    }
}
