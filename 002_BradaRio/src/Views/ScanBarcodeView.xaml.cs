/*
 * Shows a barcode scanner whose own view model does the scanning, and raises BarcodeChanged on the
 * UI thread for each non-null barcode it reports. Start and stop requests pass straight through to
 * the view model, and closing the view stops scanning before hiding it.
 */
using BradaRio.ViewModels;
using ReactiveUI;
using Scandit.DataCapture.Barcode.UI.Unified;
using Scandit.DataCapture.Core.Capture.Unified;
using Scandit.DataCapture.Core.UI.Unified;
using Scandit.DataCapture.Core.UI.Viewfinder.Unified;
using System;
using System.Linq;
using System.Reactive.Linq;
using System.Threading.Tasks;
using Xamarin.Forms;

namespace BradaRio.Views
{
    public partial class ScanBarcodeView : ContentView
    {
        public event EventHandler BarcodeChanged;
        ScanBarcodeViewModel ViewModel { get; }

        public ScanBarcodeView()
        {
            InitializeComponent();

            this.ViewModel = new ScanBarcodeViewModel();
            this.BindingContext = this.ViewModel;



            // WhenAnyValue also emits the current value on subscription, so the null filter skips
            // the initial empty barcode.
            this.WhenAnyValue(x => x.ViewModel.Barcode)
                .Where(x => x != null)
                .Subscribe(x =>
                {
                    Device.BeginInvokeOnMainThread(() =>
                    {
                        // The barcode itself is passed as the sender, not this view.
                        this.BarcodeChanged?.Invoke(x, EventArgs.Empty);
                    });
                });

        }

        private async void CloseButton_Clicked(object sender, EventArgs e)
        {
            // Scanning is awaited to a stop before the view is hidden.
            await StopScanning();
            this.IsVisible = false;
        }

        public async Task StartScanning()
        {
            await this.ViewModel.StartScanning();
        }

        public async Task StopScanning()
        {
            await this.ViewModel.StopScanning();
        }
    }
}
