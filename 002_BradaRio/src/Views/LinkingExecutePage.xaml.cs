/*
 * Shows a modal confirmation page for linking an animal to a device, then reacts once the view
 * model reports an outcome. The constructor subscribes to IsLinkingSucceeded, drops null values
 * and switches to the main thread before running the handler. On success it shows a demo alert or
 * a success toast, closes the modal and rebuilds the cow selection page. On failure with a message
 * it shows the error and closes the modal.
 */
using System;
using System.Reactive.Linq;
using System.Threading.Tasks;
using BradaRio.Demo;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using ReactiveUI;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using ObservableExtensions = System.ObservableExtensions;
using UserDialogs = Acr.UserDialogs.UserDialogs;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class LinkingExecutePage
    {
        private LinkingExecuteViewModel ViewModel { get; }

        public LinkingExecutePage(LinkingExecuteViewModel viewModel)
        {
            ViewModel = viewModel;
            // The binding context is set before InitializeComponent, so bindings created from XAML
            // already have the view model as their source.
            BindingContext = ViewModel;

            InitializeComponent();

            // Null means no outcome yet and is filtered out. The handler pops pages and shows
            // dialogs, so it is observed on the main thread scheduler.
            ObservableExtensions.Subscribe(
                ViewModel
                    .WhenAnyValue(model => model.IsLinkingSucceeded)
                    .Where(x => x.HasValue)
                    .ObserveOn(RxApp.MainThreadScheduler), ActionAfterLinking());
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // The text is rebuilt on every appearance, so it always shows the view model's current
            // values.
            ShowConfirm();
        }

        public void ShowConfirm()
        {
            var confirmText = string.Format(Translations.Translations.LinkingConfirmPopupLine1,
                ViewModel.AnimalNrOrName);

            // The previous-address line is added only when an address is present and not blank.
            if (!string.IsNullOrWhiteSpace(ViewModel.PreviousMacAddress))
            {
                confirmText += "\r\n - " + string.Format(Translations.Translations.LinkingConfirmPopupLine2,
                    ViewModel.PreviousMacAddress);
            }

            confirmText += "\r\n - " + string.Format(Translations.Translations.LinkingConfirmPopupLine3,
                               ViewModel.DeviceId);

            LabelLinkCowToSensor.Text = confirmText;
        }

        private async void BtnCancel_OnClicked(object sender, EventArgs e)
        {
            await PopCurrentPage().ConfigureAwait(true);
        }

        private async Task PopCurrentPage()
        {
            await Navigation.PopModalAsync().ConfigureAwait(true);
        }

        private Action<bool?> ActionAfterLinking()
        {
            return async isLinkingSucceeded =>
            {
                if (isLinkingSucceeded == null)
                    return;

                if (isLinkingSucceeded.Value)
                {
                    if (DemoState.DemoMode)
                    {
                        await UserDialogs.Instance.AlertAsync(Translations.Translations.DemoUnableToLink,
                            Translations.Translations.Linking
                        ).ConfigureAwait(true);
                    }
                    else
                    {
                        ToastUtilities.ShowSucceeded(UserDialogs.Instance, Translations.Translations.LinkingCow);
                    }

                    // The modal is popped first, so the stack trimming in BackToCowSelectionPage
                    // works on the pages beneath it.
                    await PopCurrentPage().ConfigureAwait(true);
                    await BackToCowSelectionPage().ConfigureAwait(true);
                }
                else if (!string.IsNullOrEmpty(ViewModel.ErrorMessage))
                {
                    // A failure with an empty message shows nothing and leaves the page open.
                    await DisplayAlert(
                        Translations.Translations.Error,
                        ViewModel.ErrorMessage,
                        Translations.Translations.Ok
                    ).ConfigureAwait(true);

                    await PopCurrentPage().ConfigureAwait(true);
                }
            };
        }

        private static async Task BackToCowSelectionPage()
        {
            var mainPage = Application.Current.MainPage;

            // When the main page is another type, nothing happens after the modal is popped.
            if (mainPage is MasterDetailHomePage masterDetailHomePage)
            {
                await masterDetailHomePage.RemovePagesFromNavigationStack(2).ConfigureAwait(true);

                masterDetailHomePage.IsPresented = false;

                // The view model is constructed on the thread pool. ConfigureAwait(true) then
                // resumes on the UI context, where the page is pushed.
                var vm = await Task.Run(() => new LinkingSelectCowViewModel()).ConfigureAwait(true);

                await masterDetailHomePage.Detail.Navigation.PushAsync(new LinkingSelectCowPage(vm)).ConfigureAwait(true);
            }
        }
    }
}
