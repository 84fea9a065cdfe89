/*
 * Code-behind for a page where the user picks a sensor to link to an animal. The search term
 * reaches the view model from the hexadecimal keypad or from a barcode scan, and is mirrored into
 * the search entry. Tapping a listed sensor may show up to two confirmation alerts before a
 * LinkingExecutePage is pushed modally. The list, keypad and scanner are laid out proportionally
 * by orientation, and Dispose only raises the Disposed event.
 */
using System;
using System.Reactive;
using Acr.UserDialogs;
using BradaRio.CustomControls;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    public partial class LinkingSelectSensorPage : StringToHighlightedFormattedTextConverter.IProvidesHighlightSelector, IDisposable, IDisposedCallback
    {
        private readonly object _lock = new object();
        private bool _isTapping;
        private double _width;
        private double _height;

        private LinkingSelectSensorViewModel ViewModel { get; }

        public Func<string> HighlightSelector { get; }

        public LinkingSelectSensorPage(LinkingSelectSensorViewModel viewModel)
        {
            // The lambda reads ViewModel only when called, so assigning it before ViewModel is set
            // is harmless.
            HighlightSelector = () => ViewModel.SearchTerm;
            ViewModel = viewModel;
            // The binding context is set before InitializeComponent so XAML bindings resolve
            // against the view model from the start.
            BindingContext = ViewModel;

            InitializeComponent();

            SensorSearchEntry.Focused += SensorSearchEntry_Focused;
            SensorList.ItemTapped += SensorList_ItemTapped;

            HexadecimalKeyboard.TextChanged += HexKeyboard_OnTextChanged;
            HexadecimalKeyboard.IsVisible = true;

            ScanBarcodeView.BarcodeChanged += ScanBarcodeView_OnBarcodeChanged;
            ScanBarcodeView.IsVisible = false;

            ViewModel.SearchTerm = string.Empty;

            // Every exception from the search command shows the no-internet toast, whatever its
            // actual kind.
            ViewModel.SearchCommand.ThrownExceptions.Subscribe(exception =>
            {
                ToastUtilities.ShowNoInternetWarning(UserDialogs.Instance);
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            
            // Stops the camera when the page is hidden, so the scanner is not left running behind
            // other pages.
            ScanBarcodeView.StopScanning();
        }

        private void SensorSearchEntry_Focused(object sender, FocusEventArgs e)
        {
            HexadecimalKeyboard.IsVisible = true;
        }

        private void HexKeyboard_OnTextChanged(object sender, EventArgs e)
        {
            ViewModel.SearchTerm = HexadecimalKeyboard.Text;
            SensorSearchEntry.Text = HexadecimalKeyboard.Text;
        }

        private void ScanBarcodeView_OnBarcodeChanged(object sender, EventArgs e)
        {
            // The scanner view passes the decoded barcode text as the sender.
            ViewModel.SearchTerm = (string) sender;
            SensorSearchEntry.Text = (string) sender;
            ScanBarcodeView.IsVisible = false;
            ScanBarcodeView.StopScanning();
        }

        private async void SensorList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // The lock covers only the check-and-set, so a second tap during the alerts or
            // navigation returns at once instead of opening a second flow.
            lock (_lock)
            {
                if (_isTapping)
                {
                    return;
                }

                _isTapping = true;
            }

            try
            {
                // Taps on anything other than a LinkableDeviceDto are ignored, and the finally
                // block still clears the flag.
                if (!(e.Item is LinkableDeviceDto sensor))
                {
                    return;
                }

                var continueLinking = true;

                if (sensor.NeedsWarningValue)
                {
                    // DisplayAlert returns true for Ok and false for Cancel.
                    continueLinking = await DisplayAlert(Translations.Translations.Warning,
                        Translations.Translations.LinkingNonCommunicatingSensorWarning,
                        Translations.Translations.Ok,
                        Translations.Translations.Cancel).ConfigureAwait(true);
                }

                // The failure warning appears only if the first warning was accepted or not shown.
                // Cancelling either warning stops the linking.
                if (continueLinking && sensor.HasFailureValue)
                {
                    continueLinking = await DisplayAlert(Translations.Translations.Warning,
                        Translations.Translations.LinkingSensorWithFailureWarning,
                        Translations.Translations.Ok,
                        Translations.Translations.Cancel).ConfigureAwait(true);
                }

                if (continueLinking)
                {
                    // The tapped sensor's MAC address becomes the DeviceId, while the animal and
                    // previous MAC come from this page's view model.
                    var viewModel = new LinkingExecuteViewModel
                    {
                        AnimalNrOrName = ViewModel.AnimalNrOrName,
                        CowId = ViewModel.CowId,
                        DeviceId = sensor.MacAddress,
                        PreviousMacAddress = ViewModel.PreviousMacAddress
                    };

                    // Navigation happens only when the app's main page is a MasterDetailHomePage;
                    // otherwise the tap does nothing further.
                    if (!(Application.Current.MainPage is MasterDetailHomePage mdPage))
                    {
                        return;
                    }

                    // Closes the flyout menu before the modal page is shown over the detail page.
                    mdPage.IsPresented = false;
                    // ConfigureAwait(true) resumes on the UI context, so the finally block resets
                    // the flag there.
                    await mdPage.Detail.Navigation.PushModalAsync(new LinkingExecutePage(viewModel)).ConfigureAwait(true);
                }
            }
            finally
            {
                _isTapping = false;
            }
        }

        public event EventHandler Disposed;

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // OnSizeAllocated can repeat with unchanged sizes, so the layout is recomputed only
            // when width or height actually changes.
            if (width != _width || height != _height)
            {
                _width = width;
                _height = height;

                // The All flag makes every bound value a proportion of the layout, from 0 to 1.
                AbsoluteLayout.SetLayoutFlags(MainView, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutFlags(HexadecimalKeyboard, AbsoluteLayoutFlags.All);
                AbsoluteLayout.SetLayoutFlags(ScanBarcodeView, AbsoluteLayoutFlags.All);

                // Proportional bounds. In landscape the list takes the left half and the keypad
                // the right half (x = 1 aligns right). In portrait the list takes the top half and
                // the keypad the bottom half.
                if (_width > _height)
                {
                    AbsoluteLayout.SetLayoutBounds(MainView, new Rectangle(0, 0, .5, 1));
                    AbsoluteLayout.SetLayoutBounds(HexadecimalKeyboard, new Rectangle(1, 0, .5, 1));
                    // The scanner overlays the whole page in either orientation.
                    AbsoluteLayout.SetLayoutBounds(ScanBarcodeView, new Rectangle(0, 0, 1, 1));
                }
                else
                {
                    AbsoluteLayout.SetLayoutBounds(MainView, new Rectangle(0, 0, 1, .5));
                    AbsoluteLayout.SetLayoutBounds(HexadecimalKeyboard, new Rectangle(0, 1, 1, .5));
                    AbsoluteLayout.SetLayoutBounds(ScanBarcodeView, new Rectangle(0, 0, 1, 1));
                }
            }
        }

        private async void ScanButton_Clicked(object sender, EventArgs e)
        {
            // The scanner view is made visible before scanning starts.
            ScanBarcodeView.IsVisible = true;
            await ScanBarcodeView.StartScanning();
        }

        public void Dispose()
        {
            // Only notifies Disposed subscribers; the method releases nothing itself.
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }
}
