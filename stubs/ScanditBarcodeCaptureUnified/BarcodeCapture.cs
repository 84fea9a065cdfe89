// Stand-in for Scandit barcode capture (ScanditBarcodeCaptureUnified): the capture mode, its settings,
// listeners and session, the symbologies and the overlay. Frames are analysed only under a valid
// licence, which no key here has (see the core stand-in), so listeners never get a barcode.
using System.Collections.Generic;
using Scandit.DataCapture.Barcode.Data.Unified;
using Scandit.DataCapture.Core.Capture.Unified;
using Scandit.DataCapture.Core.Data.Unified;
using Scandit.DataCapture.Core.Source.Unified;
using Scandit.DataCapture.Core.UI.Viewfinder.Unified;
using Xamarin.Forms;

namespace Scandit.DataCapture.Barcode.Data.Unified
{
    /// <summary>
    /// Only two symbologies exist in this stub, while Scandit's Symbology enum lists many more.
    /// </summary>
    public enum Symbology { DataMatrix, Code128 }

    public class Barcode
    {
        /// <summary>
        /// Nothing ever sets Data in this stub, so it is always null; in Scandit it holds the
        /// decoded contents of the code.
        /// </summary>
        public string Data { get; }
    }
}

namespace Scandit.DataCapture.Barcode.Capture.Unified
{
    using Barcode = Scandit.DataCapture.Barcode.Data.Unified.Barcode;

    public class BarcodeCaptureSettings
    {
        public static BarcodeCaptureSettings Create() => new BarcodeCaptureSettings();

        public ISet<Symbology> EnabledSymbologies { get; } = new HashSet<Symbology>();

        public void EnableSymbologies(ICollection<Symbology> symbologies) => EnabledSymbologies.UnionWith(symbologies);
    }

    public class BarcodeCaptureSession
    {
        public IList<Barcode> NewlyRecognizedBarcodes { get; } = new List<Barcode>();
    }

    public interface IBarcodeCaptureListener
    {
        void OnObservationStarted(BarcodeCapture barcodeCapture);
        void OnObservationStopped(BarcodeCapture barcodeCapture);
        void OnSessionUpdated(BarcodeCapture barcodeCapture, BarcodeCaptureSession session, IFrameData frameData);
        void OnBarcodeScanned(BarcodeCapture barcodeCapture, BarcodeCaptureSession session, IFrameData frameData);
    }

    public class BarcodeCapture
    {
        readonly List<IBarcodeCaptureListener> _listeners = new List<IBarcodeCaptureListener>();

        BarcodeCapture(DataCaptureContext context, BarcodeCaptureSettings settings)
        {
            Context = context;
            Settings = settings;
        }

        public static BarcodeCapture Create(DataCaptureContext context, BarcodeCaptureSettings settings) => new BarcodeCapture(context, settings);

        /// <summary>
        /// Gives new, empty settings on each read; Scandit's recommended camera settings come
        /// preset for barcode capture.
        /// </summary>
        public static CameraSettings RecommendedCameraSettings => new CameraSettings();

        public DataCaptureContext Context { get; }
        public BarcodeCaptureSettings Settings { get; }
        public bool Enabled { get; set; } = true;

        public void AddListener(IBarcodeCaptureListener listener)
        {
            _listeners.Add(listener);
            listener.OnObservationStarted(this);
        }

        public void RemoveListener(IBarcodeCaptureListener listener)
        {
            if (_listeners.Remove(listener))
            {
                listener.OnObservationStopped(this);
            }
        }
    }
}

namespace Scandit.DataCapture.Barcode.UI.Unified
{
    using Scandit.DataCapture.Barcode.Capture.Unified;

    public enum BarcodeCaptureOverlayStyle { Frame }

    /// <summary>Highlights the codes the capture mode recognises, inside the viewfinder.</summary>
    public class BarcodeCaptureOverlay : BindableObject
    {
        /// <summary>
        /// Unlike Scandit's overlay, this one only holds its capture mode, viewfinder and style and
        /// draws nothing.
        /// </summary>
        public static readonly BindableProperty BarcodeCaptureProperty =
            BindableProperty.Create(nameof(BarcodeCapture), typeof(BarcodeCapture), typeof(BarcodeCaptureOverlay));

        public static readonly BindableProperty ViewfinderProperty =
            BindableProperty.Create(nameof(Viewfinder), typeof(IViewfinder), typeof(BarcodeCaptureOverlay));

        public BarcodeCapture BarcodeCapture
        {
            get => (BarcodeCapture)GetValue(BarcodeCaptureProperty);
            set => SetValue(BarcodeCaptureProperty, value);
        }

        public IViewfinder Viewfinder
        {
            get => (IViewfinder)GetValue(ViewfinderProperty);
            set => SetValue(ViewfinderProperty, value);
        }

        public BarcodeCaptureOverlayStyle Style { get; set; }
    }
}
