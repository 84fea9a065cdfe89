// Stand-in for the Scandit data capture core (ScanditCaptureCoreUnified): the capture context, the
// camera, the viewfinder and the capture view. No licence key can be validated here, so the context
// stays in the licence error the SDK reports for a key it cannot validate: the view shows it and no
// frame is analysed, so nothing is ever recognised.
using System.Collections.ObjectModel;
using System.Threading.Tasks;
using Scandit.DataCapture.Core.Source.Unified;
using Xamarin.Forms;

namespace Scandit.DataCapture.Core.Capture.Unified
{
    public class DataCaptureContext
    {
        DataCaptureContext(string licenseKey)
        {
            StatusMessage = string.IsNullOrWhiteSpace(licenseKey)
                ? "License key missing: scanning is disabled."
                : "License key invalid: scanning is disabled.";
        }

        public static DataCaptureContext ForLicenseKey(string licenseKey) => new DataCaptureContext(licenseKey);

        /// <summary>The context's licence status, shown by the capture view.</summary>
        public string StatusMessage { get; }

        public IFrameSource FrameSource { get; private set; }

        public Task SetFrameSourceAsync(IFrameSource frameSource)
        {
            FrameSource = frameSource;
            return Task.CompletedTask;
        }
    }
}

namespace Scandit.DataCapture.Core.Data.Unified
{
    public interface IFrameData { }
}

namespace Scandit.DataCapture.Core.Source.Unified
{
    public enum CameraPosition { WorldFacing }

    public enum FrameSourceState { Off, On }

    public interface IFrameSource
    {
        FrameSourceState CurrentState { get; }
    }

    public class CameraSettings { }

    /// <summary>The device's back camera.</summary>
    public class Camera : IFrameSource
    {
        static readonly Camera WorldFacing = new Camera();

        public static Camera GetCamera(CameraPosition position) => WorldFacing;

        public FrameSourceState CurrentState { get; private set; }

        public CameraSettings Settings { get; private set; }

        public Task ApplySettingsAsync(CameraSettings settings)
        {
            Settings = settings;
            return Task.CompletedTask;
        }

        public Task<bool> SwitchToDesiredStateAsync(FrameSourceState state)
        {
            CurrentState = state;
            return Task.FromResult(true);
        }
    }
}

namespace Scandit.DataCapture.Core.UI.Viewfinder.Unified
{
    public interface IViewfinder { }

    public enum RectangularViewfinderStyle { Legacy }

    public enum RectangularViewfinderLineStyle { Light }

    public class RectangularViewfinder : IViewfinder
    {
        public RectangularViewfinder(RectangularViewfinderStyle style, RectangularViewfinderLineStyle lineStyle)
        {
            Style = style;
            LineStyle = lineStyle;
        }

        public RectangularViewfinderStyle Style { get; }
        public RectangularViewfinderLineStyle LineStyle { get; }
    }
}

namespace Scandit.DataCapture.Core.UI.Unified
{
    using Scandit.DataCapture.Core.Capture.Unified;

    /// <summary>The camera preview with its overlays and controls; it shows the context's licence status.</summary>
    [ContentProperty(nameof(Overlays))]
    public class DataCaptureView : ContentView
    {
        public static readonly BindableProperty DataCaptureContextProperty = BindableProperty.Create(
            nameof(DataCaptureContext), typeof(DataCaptureContext), typeof(DataCaptureView),
            propertyChanged: (b, o, n) => ((DataCaptureView)b).Content = n == null ? null : new Label { Text = ((DataCaptureContext)n).StatusMessage });

        public DataCaptureView()
        {
            Overlays.CollectionChanged += (s, e) =>
            {
                foreach (BindableObject overlay in e.NewItems ?? new BindableObject[0])
                {
                    SetInheritedBindingContext(overlay, BindingContext);
                }
            };
        }

        public DataCaptureContext DataCaptureContext
        {
            get => (DataCaptureContext)GetValue(DataCaptureContextProperty);
            set => SetValue(DataCaptureContextProperty, value);
        }

        /// <summary>Overlays and controls drawn over the preview; they share the view's binding context.</summary>
        public ObservableCollection<BindableObject> Overlays { get; } = new ObservableCollection<BindableObject>();

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            foreach (var overlay in Overlays)
            {
                SetInheritedBindingContext(overlay, BindingContext);
            }
        }
    }

    public class TorchSwitchControl : BindableObject { }
}
