/*
 * Wraps an OxyPlot PlotModel together with a half-transparent gray rectangle annotation that
 * serves as a text overlay. The constructor creates the model before the overlay, and the
 * OverlayText setter needs both. Setting non-blank text attaches the overlay, and setting blank
 * text detaches it. Each change then queues a redraw on the main thread.
 */
using System.Collections.Generic;
using OxyPlot;
using OxyPlot.Annotations;
using System;
using Xamarin.Forms;
using BradaRio.Models;

namespace BradaRio.ChartModels
{
	public class BaseChartModel
	{
        RectangleAnnotation _textOverlay;

        public string OverlayText{
            get{ return _textOverlay.Text; }
            set
            {
                // The annotation's PlotModel is set only while it sits in a model's collection, so
                // this check keeps it from being added twice or removed when it is absent.
                if (_textOverlay.PlotModel == null && !string.IsNullOrWhiteSpace(value))
                {
                    PlotModel.Annotations.Add(_textOverlay);
                }
                else if (string.IsNullOrWhiteSpace(value) && _textOverlay.PlotModel != null)
                {
                    PlotModel.Annotations.Remove(_textOverlay);
                }


                _textOverlay.Text = value;

                // Redrawing must happen on the UI thread. Any exception is swallowed, so a model
                // that has already been torn down doesn't crash the app.
                Device.BeginInvokeOnMainThread(() =>
                {
                    try{
                        PlotModel.InvalidatePlot(true);
                    }catch{
                        //most likely an ObjectDisposedException
                    }
				});
            }
        }

        public PlotModel PlotModel { private set; get; }

		public BaseChartModel()
		{
            PlotModel = new PlotModel();
            CreateTextOverlay();

		}

        private void CreateTextOverlay()
        {
            _textOverlay = new RectangleAnnotation
            {
                TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Left,
                Fill = OxyColor.FromAColor(127, OxyColors.Gray)
                
            };
        }

        protected void SetupLegend()
        {
            PlotModel.LegendBackground = OxyColor.FromAColor(200, OxyColors.White);
        }

	}
}
