/*
 * Plots an animal's temperature and its group's temperature as two line series against local time,
 * on a temperature axis whose unit is fixed at construction from the Fahrenheit setting. Each
 * setter replaces one series' points, converting readings when Fahrenheit is on, and attaches that
 * series to the plot on first use. It then recomputes the time-axis bounds from both series
 * together, so the two setters can be called in either order. The overlay shows the loading text
 * until a recompute finds data, and the no-data text when the combined points span no time. Clear
 * empties both series and the base class's events but leaves the axis bounds as they were.
 */
using System;
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot;
using System.Collections.Generic;
using BradaRio.Models;
using System.Linq;
using Utilities;
using Splat;
using BradaRio.Services;
using Xamarin.Forms;
using BradaRio.Utilities;

namespace BradaRio.ChartModels
{
    public class TemperatureChartModel : BaseChartModelWithCowEvents
    {
        DateTimeAxis _dateAxis;
        LinearAxis _temperatureAxis;
        LineSeries _animalTemperatureSeries;
        LineSeries _groupTemperatureSeries;
        /// <summary>
        /// Read once in the constructor, so changing the setting later does not affect an existing
        /// chart; both the axis range and the point conversion depend on this field.
        /// </summary>
        bool fahrenheitEnabled;

        public TemperatureChartModel()
        {
            SetupLegend();

            var settings = Locator.Current.GetService<SettingsService>();
            fahrenheitEnabled = settings.GetSetting<bool>("SettingFahrenheitEnabled", false);

            CreateDateAxis();
            CreateAnimalTemperatureAxis();
            CreateAnimalTemperatureSeries();
            CreateGroupTemperatureSeries();

            PlotModel.Axes.Add(_temperatureAxis);
            PlotModel.Axes.Add(_dateAxis);
            PlotModel.PlotAreaBackground = OxyColors.LightGray;

            OverlayText = Translations.Translations.DataIsLoading;
        }

        public void Clear()
        {
            _animalTemperatureSeries.Points.Clear();
            _groupTemperatureSeries.Points.Clear();

            ClearEvents();

            OverlayText = Translations.Translations.DataIsLoading;
        }

        void CreateDateAxis()
        {
            _dateAxis = new DateTimeAxis()
            {
                Position = AxisPosition.Top,
                Angle = 30,
                IntervalType = DateTimeIntervalType.Hours,
                MinorIntervalType = DateTimeIntervalType.Hours,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
            };
            // Axis values are converted back to DateTime for the labels. The points were built
            // from local times, so the labels show local time.
            _dateAxis.LabelFormatter = d => DateTimeAxis.ToDateTime(d).ToString(BradaRio.Translations.Translations.DateTimeFormat_MediumDateTimeWithoutYear);
        }

        void CreateAnimalTemperatureAxis()
        {
            // The range is defined in Celsius and converted when Fahrenheit is on; the int cast
            // truncates any fractional result.
            var minimum = 0;
            var maximum = 40;
            
            if(fahrenheitEnabled)
            {
                minimum = (int)TemperatureConverter.CelsiusToFahrenheit(minimum);
                maximum = (int)TemperatureConverter.CelsiusToFahrenheit(maximum);
            }

            _temperatureAxis = new LinearAxis()
            {
                Key = "temperatureAxis",
                Position = AxisPosition.Left,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Minimum = minimum,
                Maximum = maximum,
                AbsoluteMaximum = maximum,
                AbsoluteMinimum = minimum,
                IsZoomEnabled = false,
                IsPanEnabled = false,
            };
        }

        void CreateAnimalTemperatureSeries()
        {
            _animalTemperatureSeries = new LineSeries()
            {
                YAxisKey = "temperatureAxis",
                Color = OxyColor.FromRgb(0, 0, 0),
                StrokeThickness = 2,
                MarkerSize = 3,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.AnimalTemperature,
            };
        }

        void CreateGroupTemperatureSeries()
        {
            _groupTemperatureSeries = new LineSeries()
            {
                YAxisKey = "temperatureAxis",
                Color = OxyColor.FromRgb(185, 25, 25),
                StrokeThickness = 2,
                MarkerSize = 3,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.GroupTemperature,
            };
        }

        void UpdateDateAxisMinMaxAndOverlayText()
        {
            var min1 = _groupTemperatureSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Min();
            var max1 =_groupTemperatureSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Max();

            var min2 = _animalTemperatureSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Min();
            var max2 = _animalTemperatureSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Max();

            // If only one series has points, the -1 from the empty one is skipped for the Min, so
            // the chart shows data as soon as either series is filled.
            var absoluteMin = min1 < 0 ? min2 : (min2 < 0 ? min1 : Math.Min(min1, min2));
            // An empty series contributes -1, so Max picks the other series' end whenever that
            // series has non-negative values.
            var absoluteMax = Math.Max(max1, max2);

            // Requires a non-zero time span. A single reading, or several readings at the same
            // time, leaves absoluteMax equal to absoluteMin and shows the no-data text.
            if (absoluteMax >= 0 && absoluteMin >= 0 && Math.Abs(absoluteMax - absoluteMin) > 0)
            {
                _dateAxis.AbsoluteMinimum = _dateAxis.Minimum = absoluteMin;
                _dateAxis.AbsoluteMaximum = _dateAxis.Maximum = absoluteMax;
                _dateAxis.Minimum = _dateAxis.Maximum - 2;
                OverlayText = null;
            }
            else
            {
                OverlayText = Translations.Translations.NoDataAvailable;
            }

            Device.BeginInvokeOnMainThread(() => {
                try
                {
                    PlotModel.InvalidatePlot(true);
                }
                catch
                {
                }
            });
        }


        public void SetAnimalTemperatureData(List<DateTimeValue> animalTemperatureData)
        {
            // Points are cleared before filling, so each call replaces the series rather than
            // appending to it.
            _animalTemperatureSeries.Points.Clear();

            if (!fahrenheitEnabled)
            {
                // A missing value becomes NaN, which OxyPlot treats as an invalid point, leaving a
                // gap in the line rather than a drop to zero.
                animalTemperatureData.ForEach((value) => _animalTemperatureSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()), value.Value ?? double.NaN)));
            }
            else
            {
                animalTemperatureData.ForEach((value) => _animalTemperatureSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()), TemperatureConverter.CelsiusToFahrenheit(value.Value ?? double.NaN))));
            }

            if (_animalTemperatureSeries.PlotModel == null)
            {
                PlotModel.Series.Add(_animalTemperatureSeries);
            }

            // The recompute reads both series, so group points set earlier still count toward the
            // axis bounds and the overlay decision.
            UpdateDateAxisMinMaxAndOverlayText();

            Device.BeginInvokeOnMainThread(() => {
                try
                {
                    PlotModel.InvalidatePlot(true);
                }
                catch
                {
                }
            });
        }

        public void SetGroupTemperatureData(List<DateTimeValue> groupTemperatureData)
        {
            // Follows the same replace, attach and recompute sequence as the animal setter, here
            // applied to the group series.
            _groupTemperatureSeries.Points.Clear();

            if (!fahrenheitEnabled)
            {
                groupTemperatureData.ForEach((value) => _groupTemperatureSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()), value.Value ?? double.NaN)));
            }
            else
            {
                groupTemperatureData.ForEach((value) => _groupTemperatureSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()), TemperatureConverter.CelsiusToFahrenheit(value.Value ??  double.NaN))));
            }

            if (_groupTemperatureSeries.PlotModel == null)
            {
                PlotModel.Series.Add(_groupTemperatureSeries);
            }

            UpdateDateAxisMinMaxAndOverlayText();

            Device.BeginInvokeOnMainThread(() => {
                try
                {
                    PlotModel.InvalidatePlot(true);
                }
                catch
                {
                }
            });
        }
    }
}
