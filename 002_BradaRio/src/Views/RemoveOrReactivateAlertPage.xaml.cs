/*
 * Shows an alert button with its animal number and lets the user remove or reactivate that alert
 * through a view model built from the button's alert id, alert type and requested action. The page
 * watches the view model's IsActionSucceeded result. Once a result is set, it shows a demo,
 * success or error dialog on the UI thread and then pops itself off the detail page's navigation
 * stack. The cancel handler pops the page without acting, and the help icon opens a translated
 * explanation link in the browser.
 */
using System;
using System.Reactive.Linq;
using BradaRio.Core.Models;
using BradaRio.Enums;
using BradaRio.Translations;
using BradaRio.ViewModels;
using ReactiveUI;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace BradaRio.Views;

public partial class RemoveOrReactivateAlertPage : ContentPage
{
    private RemoveOrReactivateAlertViewModel ViewModel { get; }

    public RemoveOrReactivateAlertPage(AlertButton alertButton, ActionAlerts action)
    {
        InitializeComponent();

        ViewModel = new RemoveOrReactivateAlertViewModel(alertButton.AlertId, alertButton.CurrentAlertType, action);
        BindingContext = ViewModel;

        AlertContainer.Content = alertButton;
        Description.Text = $"{Translations.Translations.Label_AnimalNumber}: {alertButton.Animal.AnimalNr}";

        // WhenAnyValue also emits the current value at subscription, so the null filter skips the
        // unset start state. Dialogs and navigation must run on the main thread, hence ObserveOn.
        ViewModel.WhenAnyValue(model => model.IsActionSucceeded)
            .Where(x => x != null) // Just to make sure that the result was set.
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(ActionAfterRemoveOrReactivateAlert());
    }

    private async void BtnCancel_OnClicked(object sender, EventArgs e)
    {
        await (((Application.Current.MainPage as MasterDetailHomePage)?.Detail as NavigableElement)?.Navigation
            .PopAsync()).ConfigureAwait(true);
    }

    private async void OnHelpIconClick(object sender, EventArgs e)
    {
        var url = Translations.Translations.Url_explanation_remove_snooze_alerts;
        // Any exception is swallowed so that a failed browser launch cannot escape this async void
        // handler.
        try
        {
            await Browser.OpenAsync(url);
        }
        catch (Exception ex)
        {
            // An unexpected error occurred. No browser may be installed on the device.
        }
    }

    private Action<bool?> ActionAfterRemoveOrReactivateAlert()
    {
        // The lambda runs as async void inside Subscribe, so the observable does not wait for the
        // dialogs or the navigation.
        return async isActionSucceeded =>
        {
            if (isActionSucceeded.HasValue && isActionSucceeded.Value)
            {
                if (Demo.DemoState.DemoMode)
                {
                    await DisplayAlert(null, Translations.Translations.DemoRemoveAlertsMsg, Translations.Translations.Ok)
                        .ConfigureAwait(true);
                }
                else
                {
                    // Action is compared with the enum name as a string. For example, "Reactivate"
                    // selects the reactivate message, and any other action, such as a removal,
                    // selects the remove message.
                    var message = ViewModel.Action == ActionAlerts.Reactivate.ToString()
                        ? Translations.Translations.Message_ReactivateAlertSucceeded
                        : Translations.Translations.Message_RemoveAlertSucceeded;

                    await DisplayAlert(Translations.Translations.Succeeded, message, Translations.Translations.Ok)
                        .ConfigureAwait(true);
                }
            }
            else
            {
                await DisplayAlert(Translations.Translations.Error, ViewModel.ErrorMessage, Translations.Translations.Ok)
                    .ConfigureAwait(true);
            }

            // This runs after success and failure alike, once the dialog is dismissed.
            await (((Application.Current.MainPage as MasterDetailHomePage)?.Detail as NavigableElement)?.Navigation
                .PopAsync()).ConfigureAwait(true);
        };
    }
}
