/*
 * Lets the user pick a linked cow to delink, with a search term typed on an on-screen hexadecimal
 * keyboard or read by a barcode scan. Both routes write the same text into the view model's
 * SearchTerm and the search entry. Tapping a LinkedAnimalModel builds a DelinkingExecuteViewModel
 * from it and pushes the execute page onto the master-detail page's detail navigation stack. The
 * scan button shows the scanner overlay, and a decoded barcode hides it. The layout is split into
 * halves whose arrangement follows the page's orientation.
 */
using Acr.UserDialogs;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Utilities;
using BradaRio.ViewModels;
using ReactiveUI;
using System;
using System.Reactive.Linq;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace BradaRio.Views
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DelinkingSelectCowPage : ContentPage, StringToHighlightedFormattedTextConverter.IProvidesHighlightSelector, IDisposable, IDisposedCallback
    {
        public event EventHandler Disposed;

        private DelinkingSelectCowViewModel ViewModel { get; }
        public Func<string> HighlightSelector { get; }

        private double _width;
        private double _height;

        public DelinkingSelectCowPage(DelinkingSelectCowViewModel viewModel)
        {
            // The lambda reads ViewModel only when invoked, so creating it before ViewModel is
            // assigned still returns the current search term later.
            HighlightSelector = () => ViewModel.SearchTerm;

            ViewModel = viewModel;
            BindingContext = ViewModel;

            // The named elements used below are created here, so handlers can only be attached
            // after this call.
            InitializeComponent();

            CowSearchEntry.Focused += CowSearchEntry_Focused;
            CowList.ItemTapped += CowList_ItemTapped;

            this.HexadecimalKeyboard.TextChanged += HexKeyboard_OnTextChanged;
            this.HexadecimalKeyboard.IsVisible = true;

            ScanBarcodeView.BarcodeChanged += ScanBarcodeView_OnBarcodeChanged;
            this.ScanBarcodeView.IsVisible = false;

            ViewModel.SearchTerm = string.Empty;

            // Every exception from SearchCommand is shown as a no-internet toast, whatever its
            // type, and subscribing keeps ReactiveUI from sending it to its default handler.
            ViewModel.SearchCommand.ThrownExceptions.Subscribe(exception =>
            {
                ToastUtilities.ShowNoInternetWarning(UserDialogs.Instance);
            });
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Scanning stops whenever the page leaves the screen, even if the overlay is still
            // visible.
            ScanBarcodeView.StopScanning();
        }

        private void CowSearchEntry_Focused(object sender, FocusEventArgs e)
        {
            this.HexadecimalKeyboard.IsVisible = true;
        }

        private void HexKeyboard_OnTextChanged(object sender, EventArgs e)
        {
            ViewModel.SearchTerm = this.HexadecimalKeyboard.Text;
            CowSearchEntry.Text = this.HexadecimalKeyboard.Text;

        }

        private void ScanBarcodeView_OnBarcodeChanged(object sender, EventArgs e)
        {
            // The event's sender is the decoded barcode text itself, not the view.
            ViewModel.SearchTerm = (string)sender;
            CowSearchEntry.Text = (string)sender;
            this.ScanBarcodeView.IsVisible = false;
            ScanBarcodeView.StopScanning();
        }

        private async void CowList_ItemTapped(object sender, ItemTappedEventArgs e)
        {
            // Taps on anything other than a LinkedAnimalModel, or while the main page is not a
            // MasterDetailHomePage, do nothing.
            if (e.Item is not LinkedAnimalModel cow) return;

            if (Application.Current.MainPage is not MasterDetailHomePage mainPage) return;

            // Closes the flyout menu before navigating.
            mainPage.IsPresented = false;

            // The label is the name or the number depending on ShowAnimalName, so AnimalNr 512
            // becomes "512".
            var detailPage = LoadPageAnalyzed.Load(
                () => new DelinkingExecuteViewModel
                {
                    AnimalNrOrName = ViewModel.ShowAnimalName ? cow.AnimalName : cow.AnimalNr.ToString(),
                    CowId = (int)cow.Id,
                    DeviceId = cow.MacAddress
                },
                (vm) => new DelinkingExecutePage(vm)
            );

            await mainPage.Detail.Navigation.PushAsync(detailPage);
        }

        protected override void OnSizeAllocated(double width, double height)
        {
            base.OnSizeAllocated(width, height);

            // Layout is redone only when the size actually changes, since this override can run
            // repeatedly with the same size.
            if (width == _width && height == _height) return;

            _width = width;
            _height = height;

            // With All flags, bounds are proportions: in landscape the main view fills the left
            // half and the keyboard the right half (x = 1 aligns it right). In portrait they are
            // the top and bottom halves, and the scanner always covers the page.
            const AbsoluteLayoutFlags flags = AbsoluteLayoutFlags.All;


            AbsoluteLayout.SetLayoutFlags(MainView, flags);
            AbsoluteLayout.SetLayoutFlags(HexadecimalKeyboard, flags);
            AbsoluteLayout.SetLayoutFlags(ScanBarcodeView, flags);

            if (_width > _height) //landscape mode
            {
                AbsoluteLayout.SetLayoutBounds(MainView, new Rectangle(0, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutBounds(HexadecimalKeyboard, new Rectangle(1, 0, 0.5, 1));
                AbsoluteLayout.SetLayoutBounds(ScanBarcodeView, new Rectangle(0, 0, 1, 1));
            }
            else { //portrait mode
                AbsoluteLayout.SetLayoutBounds(MainView, new Rectangle(0, 0, 1, 0.5));
                AbsoluteLayout.SetLayoutBounds(HexadecimalKeyboard, new Rectangle(0, 1, 1, 0.5));
                AbsoluteLayout.SetLayoutBounds(ScanBarcodeView, new Rectangle(0, 0, 1, 1));

            }
        }

        /// <summary>
        /// The overlay is made visible before scanning starts so the scanner shows while it reads.
        /// </summary>
        private async void ScanButton_Clicked(object sender, EventArgs e)
        {
            this.ScanBarcodeView.IsVisible = true;
            await ScanBarcodeView.StartScanning();
        }

        /// <summary>
        /// Only notifies Disposed listeners and releases nothing itself.
        /// </summary>
        public void Dispose()
        {
            Disposed?.Invoke(this, EventArgs.Empty);
        }
    }
}
