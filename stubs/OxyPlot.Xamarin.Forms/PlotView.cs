// Stand-in for OxyPlot.Xamarin.Forms: PlotView, a Forms view showing the PlotModel the chart code
// builds. The model is attached to the view, so PlotModel.InvalidatePlot brings it up to date as the
// renderer would before drawing; the device prints the model (title, axes, series).
using System;
using Xamarin.Forms;

namespace OxyPlot.Xamarin.Forms
{
    public class PlotView : View, IPlotView
    {
        public static readonly BindableProperty ModelProperty =
            BindableProperty.Create(nameof(Model), typeof(PlotModel), typeof(PlotView), propertyChanged: OnModelChanged);

        public PlotModel Model
        {
            get => (PlotModel)GetValue(ModelProperty);
            set => SetValue(ModelProperty, value);
        }

        static void OnModelChanged(BindableObject bindable, object oldValue, object newValue)
        {
            var view = (PlotView)bindable;
            ((IPlotModel)oldValue)?.AttachPlotView(null);
            ((IPlotModel)newValue)?.AttachPlotView(view);
            view.InvalidatePlot(true);
        }

        public void InvalidatePlot(bool updateData = true)
        {
            ((IPlotModel)Model)?.Update(updateData);
        }

        PlotModel IPlotView.ActualModel => Model;
        Model IView.ActualModel => Model;
        IController IView.ActualController => null;
        OxyRect IView.ClientArea => new OxyRect(0, 0, Math.Max(Width, 0), Math.Max(Height, 0));
        void IView.SetCursorType(CursorType cursorType) { }
        void IView.HideZoomRectangle() { }
        void IView.ShowZoomRectangle(OxyRect rectangle) { }
        void IPlotView.HideTracker() { }
        void IPlotView.ShowTracker(TrackerHitResult trackerHitResult) { }
        void IPlotView.SetClipboardText(string text) { }
    }
}

namespace OxyPlot.Xamarin.Forms.Platform.Android
{
    public static class PlotViewRenderer
    {
        /// <summary>Makes PlotView available; there is no native renderer to register here.</summary>
        public static void Init() { }
    }
}
