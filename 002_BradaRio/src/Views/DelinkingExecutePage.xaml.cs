/*
 * Runs a confirmation page for unlinking an animal from a sensor. The constructor builds the
 * prompt label from translated text plus the view model's animal and device identifiers, then
 * watches the view model's success flag. Agree starts the view model's delink command, and its
 * outcome arrives only through that flag and ErrorMessage. Success, a failure with a message, or
 * Cancel all end by removing two pages from the stack and pushing a fresh cow selection page.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Demo;
using Acr.UserDialogs;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using ReactiveUI;
using BradaRio.Translations;
using Xamarin.Forms;

namespace BradaRio.Views;

public partial class DelinkingExecutePage : IDisposable, IDisposedCallback
{
    private  DelinkingExecuteViewModel ViewModel { get; }

    public DelinkingExecutePage(DelinkingExecuteViewModel viewModel)
    {
        ViewModel = viewModel;

        // BindingContext is assigned before InitializeComponent, so bindings declared in XAML see
        // the view model from the start.
        BindingContext = ViewModel;
        InitializeComponent();

        var smallLabelFontSize = Device.GetNamedSize(NamedSize.Medium, typeof(Label));
        var formattedStringForLabel = new FormattedString();
        formattedStringForLabel.Spans.Add(new Span { Text = Translations.Translations.DelinkCow + " " });
        formattedStringForLabel.Spans.Add(new Span { Text = ViewModel.AnimalNrOrName, FontSize = smallLabelFontSize, FontAttributes = FontAttributes.Bold });
        formattedStringForLabel.Spans.Add(new Span { Text = " " + Translations.Translations.FromSensor + " " });
        formattedStringForLabel.Spans.Add(new Span { Text = ViewModel.DeviceId, FontSize = smallLabelFontSize, FontAttributes = FontAttributes.Bold });
        LabelDelinkCowFromSensor.FormattedText = formattedStringForLabel;
            
        // Null values are filtered out so the unset starting state never triggers an alert, and
        // the handler runs on the main thread because it shows dialogs and navigates.
        ViewModel.WhenAnyValue(model => model.IsDelinkingSucceeded)
            .Where(x => x.HasValue)
            .ObserveOn(RxApp.MainThreadScheduler)
            .Subscribe(ActionAfterDelinking());
    }

    private Action<bool?> ActionAfterDelinking()
    {
        // The async lambda becomes an Action, so the subscription does not wait for the dialogs or
        // navigation to finish.
        return async isDelinkingSucceeded =>
        {
            if (isDelinkingSucceeded.HasValue)
            {
                // A false result with an empty ErrorMessage shows nothing and leaves the page open
                // for another try.
                if (isDelinkingSucceeded.Value)
                {
                    if (DemoState.DemoMode)
                    {
                        await UserDialogs.Instance.AlertAsync(
                            Translations.Translations.DemoUnableToDelink,
                            Translations.Translations.Delinking);
                    }
                    else
                    {
                        // FormattedString.ToString joins the span texts, so the alert repeats the
                        // label's sentence as plain text.
                        await DisplayAlert(Translations.Translations.Succeeded,
                                LabelDelinkCowFromSensor.FormattedText.ToString(),
                                Translations.Translations.Ok)
                            .ConfigureAwait(true);
                    }

                    await BackToCowSelectionPage().ConfigureAwait(true);
                }
                else if (!string.IsNullOrEmpty(ViewModel.ErrorMessage))
                {
                    await DisplayAlert(Translations.Translations.Error,
                        ViewModel.ErrorMessage,
                        Translations.Translations.Ok).ConfigureAwait(true);
                    
                    await BackToCowSelectionPage().ConfigureAwait(true);
                }
            }
        };
    }

    private void BtnAgree_OnClicked(object sender, EventArgs e)
    {
        // Subscribing is what starts the command.
        ViewModel.DelinkCow.Execute().Subscribe(_ => { }, _ => { });    // avoid crash when exception is thrown.
    }

    private async void BtnCancel_OnClicked(object sender, EventArgs e)
    {
        await BackToCowSelectionPage().ConfigureAwait(true);
    }

    private static async Task BackToCowSelectionPage()
    {
        // When the main page is not a MasterDetailHomePage, no navigation happens.
        if (Application.Current.MainPage is MasterDetailHomePage rootBasePage)
        {
            await rootBasePage.RemovePagesFromNavigationStack(2);
            // Closes the side menu before the new detail page is pushed.
            rootBasePage.IsPresented = false;

            var page = LoadPageAnalyzed.Load(() => new DelinkingSelectCowViewModel(),
                vm => new DelinkingSelectCowPage(vm));

            await rootBasePage.Detail.Navigation.PushAsync(page).ConfigureAwait(true);
        }
    }

    public event EventHandler? Disposed;
    
    public void Dispose()
    {
        // Raising Disposed is the only work done here.
        Disposed?.Invoke(this, EventArgs.Empty);
    }
}
