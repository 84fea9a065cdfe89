/*
 * Drives barcode scanning through a shared Scandit service instance and publishes the first newly
 * recognized barcode in Barcode. StartScanning clears the previous result and requests camera
 * permission if it is not already granted. Only if the camera starts does it register this object
 * as a listener and start capture. OnBarcodeScanned stops capture as soon as a barcode is
 * recognized, and StopScanning stops capture and the camera, then unregisters the listener.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using BradaRio.Services;
using ReactiveUI.Fody.Helpers;
using Scandit.DataCapture.Barcode.Capture.Unified;
using Scandit.DataCapture.Core.Data.Unified;
using Scandit.DataCapture.Core.Capture.Unified;
using Scandit.DataCapture.Core.UI.Viewfinder.Unified;
using Xamarin.Forms.Internals;
using Xamarin.Essentials;

namespace BradaRio.ViewModels
{
    public class ScanBarcodeViewModel : ReactiveUI.ReactiveObject, IBarcodeCaptureListener
    {
        [Reactive]
        public string? Barcode { get; set; }

        /// <summary>
        /// These properties take the service's context, capture and viewfinder objects when the
        /// view model is created, so the view can bind to them.
        /// </summary>
        public DataCaptureContext DataCaptureContext { get; private set; } = ScanditService.Instance.DataCaptureContext;

        public BarcodeCapture BarcodeCapture { get; private set; } = ScanditService.Instance.BarcodeCapture;

        public IViewfinder Viewfinder { get; private set; } = ScanditService.Instance.Viewfinder;

        public ScanBarcodeViewModel()
        {
        }

        public async Task StartScanning()
        {
            Barcode = null;
            bool readingStarted = false;

            PermissionStatus permissionStatus = await Permissions.CheckStatusAsync<Permissions.Camera>();
            // If permission is refused, neither the camera nor capture starts and Barcode stays
            // null.
            if (permissionStatus != PermissionStatus.Granted)
            {
                permissionStatus = await Permissions.RequestAsync<Permissions.Camera>();
                if (permissionStatus == PermissionStatus.Granted)
                {
                    readingStarted = await ScanditService.Instance.StartCamera();
                }
            }
            else
            {
                readingStarted = await ScanditService.Instance.StartCamera();
            }

            if (readingStarted)
            {
                ScanditService.Instance.BarcodeCapture.AddListener(this);
                ScanditService.Instance.StartBarcodeCapture();
            }
        }

        public async Task StopScanning()
        {
            ScanditService.Instance.StopBarcodeCapture();
            await ScanditService.Instance.StopCamera();
            // The listener is removed after the camera stops, and StartScanning adds it again on
            // the next scan.
            ScanditService.Instance.BarcodeCapture.RemoveListener(this);
        }

        public void OnBarcodeScanned(
            BarcodeCapture barcodeCapture,
            BarcodeCaptureSession session,
            IFrameData frameData)
        {
            // Sessions without newly recognized barcodes are ignored, and capture keeps running.
            if (!session.NewlyRecognizedBarcodes.Any())
            {
                return;
            }

            // Capture stops on the first recognition, and only the first barcode in this batch is
            // kept.
            ScanditService.Instance.StopBarcodeCapture();
            var barcode = session.NewlyRecognizedBarcodes[0];
            Barcode = barcode.Data;
        }

        /// <summary>
        /// The remaining listener callbacks are required by the interface and do nothing here.
        /// </summary>
        public void OnObservationStarted(BarcodeCapture barcodeCapture)
        {
            
        }

        public void OnObservationStopped(BarcodeCapture barcodeCapture)
        {
            
        }

        public void OnSessionUpdated(BarcodeCapture barcodeCapture, BarcodeCaptureSession session, IFrameData frameData)
        {
            
        }
    }
}
