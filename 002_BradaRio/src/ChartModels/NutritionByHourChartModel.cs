/*
 * Builds an OxyPlot chart with one line per activity value over time: rumination, eating, not
 * active, active, high active and chewing (eating plus rumination) on a left axis, and temperature
 * on a right axis. The constructor reads the Fahrenheit setting once, then creates the axes and
 * series. The series join the plot model only on the first SetNutritionData call. That method
 * refills every series, fits the date axis and the left axis to the data, sets the overlay text
 * and schedules a redraw on the main thread. Clear empties the series and shows the loading text
 * again.
 */
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Translations;
using BradaRio.Utilities;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Splat;
using System.Collections.Generic;
using System.Linq;
using Helpers;
using Xamarin.Forms;
using Utilities;

namespace BradaRio.ChartModels
{
    public class NutritionByHourChartModel : BaseChartModelWithGroupEvents
    {
        /// <summary>
        /// Used both as the plot background and as the temperature axis's major gridline colour, so
        /// those gridlines blend into the background.
        /// </summary>
        private readonly OxyColor _backgroundColor = OxyColors.LightGray;

        private DateTimeAxis _dateAxis;
        /// <summary>
        /// Left axis shared by the six activity series through its key "averageHours". It starts at
        /// 0–60 and is later fitted to the data.
        /// </summary>
        private LinearAxis _averageHoursAxis;
        private LinearAxis _temperatureAxis;

        private LineSeries _highActiveSeries;
        private LineSeries _activeSeries;
        private LineSeries _notActiveSeries;
        private LineSeries _eatingSeries;
        private LineSeries _ruminationSeries;
        private LineSeries _chewingSeries;
        private LineSeries _temperatureSeries;

        /// <summary>
        /// Read once in the constructor, so the temperature axis range and every temperature point
        /// use the value in force when the chart was created.
        /// </summary>
        private readonly bool _fahrenheitEnabled;

        public NutritionByHourChartModel()
        {
            SetupLegend();

            // Resolved through Splat's locator, so the service must be registered before this
            // chart is constructed.
            var settingsService = Locator.Current.GetService<SettingsService>();
            // Must be read before CreateTemperatureAxis, which uses it to choose the axis range.
            _fahrenheitEnabled = settingsService.GetSetting("SettingFahrenheitEnabled", false);

            CreateDateAxis();
            CreateAverageMinutesAxis();
            CreateTemperatureAxis();

            CreateRuminationSeries();
            CreateEatingSeries();
            CreateNotActiveSeries();
            CreateActiveSeries();
            CreateHighActiveSeries();
            CreateChewingSeries();
            CreateTemperatureSeries();

            // Only the axes are added here, so until data arrives the plot shows empty axes under
            // the loading overlay.
            PlotModel.Axes.Add(_averageHoursAxis);
            PlotModel.Axes.Add(_dateAxis);
            PlotModel.Axes.Add(_temperatureAxis);

            PlotModel.PlotAreaBackground = _backgroundColor;

            OverlayText = Translations.Translations.DataIsLoading;
        }

        public void Clear()
        {
            // Empties the points but leaves the axis ranges and the attached series as they are,
            // and triggers no redraw itself.
            _ruminationSeries.Points.Clear();
            _eatingSeries.Points.Clear();
            _notActiveSeries.Points.Clear();
            _activeSeries.Points.Clear();
            _highActiveSeries.Points.Clear();
            _chewingSeries.Points.Clear();
            _temperatureSeries.Points.Clear();

            ClearEvents();

            OverlayText = Translations.Translations.DataIsLoading;
        }

        public void SetNutritionData(List<GroupOverview> nutritionData)
        {
            // Cleared first so that repeated calls replace the data rather than append to it.
            _ruminationSeries.Points.Clear();
            _eatingSeries.Points.Clear();
            _notActiveSeries.Points.Clear();
            _activeSeries.Points.Clear();
            _highActiveSeries.Points.Clear();
            _chewingSeries.Points.Clear();
            _temperatureSeries.Points.Clear();

            // Each entry adds one point to every series at the same X: its time converted to local
            // time, then to OxyPlot's double form.
            nutritionData.ForEach(value =>
            {
                _ruminationSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()), value.Ruminating));
                _eatingSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()), value.Eating));
                _notActiveSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()), value.NotActive));
                _activeSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()), value.Active));
                _highActiveSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()), value.HighActive));
                // Chewing is the sum of eating and rumination; for example, Eating 20 and
                // Ruminating 25 give 45.
                _chewingSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()), value.Eating + value.Ruminating));
                // Converted per point when Fahrenheit is on, to match the converted axis range.
                _temperatureSeries.Points.Add(_fahrenheitEnabled
                    ? new DataPoint(
                        DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()),
                        TemperatureConverter.CelsiusToFahrenheit(value.Temperature))
                    : new DataPoint(
                        DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()),
                        value.Temperature));
            });

            // A series whose PlotModel is null is not yet in a plot, so each series is added only
            // once across repeated calls.
            if (_ruminationSeries.PlotModel == null)
                PlotModel.Series.Add(_ruminationSeries);

            if (_eatingSeries.PlotModel == null)
                PlotModel.Series.Add(_eatingSeries);

            if (_notActiveSeries.PlotModel == null)
                PlotModel.Series.Add(_notActiveSeries);

            if (_activeSeries.PlotModel == null)
                PlotModel.Series.Add(_activeSeries);

            if (_highActiveSeries.PlotModel == null)
                PlotModel.Series.Add(_highActiveSeries);

            if (_chewingSeries.PlotModel == null)
                PlotModel.Series.Add(_chewingSeries);

            if (_temperatureSeries.PlotModel == null)
                PlotModel.Series.Add(_temperatureSeries);

            // Runs after the points are filled, because both methods read the new points.
            UpdateDateAxisMinMaxAndOverlayText();
            UpdateYAxisMinMax();

            // Marshals the redraw to the UI thread so callers can supply data from another thread.
            // Any exception from the redraw is swallowed.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    PlotModel.InvalidatePlot(true);
                }
                catch
                {
                    // ignored
                }
            });
        }

        /// <summary>
        /// The date range comes from the rumination and high-active series only, which always get
        /// the same X values. An empty series yields -1, which fails the positive test. A single
        /// time point gives max equal to min, which also fails. In both cases the overlay reads
        /// NoDataAvailable and the axis range is left unchanged.
        /// </summary>
        private void UpdateDateAxisMinMaxAndOverlayText()
        {
            var min1 = _ruminationSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Min();
            var max1 = _ruminationSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Max();
            var min2 = _highActiveSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Min();
            var max2 = _highActiveSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Max();

            var min = System.Math.Min(min1, min2);
            var max = System.Math.Max(max1, max2);

            if (max > 0 && min > 0 && System.Math.Abs(max - min) > 0)
            {
                // Setting the absolute limits as well keeps panning and zooming inside the data
                // range.
                _dateAxis.AbsoluteMinimum = _dateAxis.Minimum = min;
                _dateAxis.AbsoluteMaximum = _dateAxis.Maximum = max;
                OverlayText = null;
            }
            else
            {
                OverlayText = Translations.Translations.NoDataAvailable;
            }
        }

        /// <summary>
        /// Temperature is left out, so the left axis fits only the six activity series. Null
        /// results from GetMinY and GetMaxY are skipped by Min and Max. If every result is null,
        /// both limits become -1 and the method returns early. Otherwise the bounds are widened to
        /// whole numbers: values from 3.2 to 47.8 give an axis from 3 to 48.
        /// </summary>
        private void UpdateYAxisMinMax()
        {
            var allMinValues = new List<double?>
            {
                _ruminationSeries.GetMinY(),
                _eatingSeries.GetMinY(),
                _notActiveSeries.GetMinY(),
                _activeSeries.GetMinY(),
                _highActiveSeries.GetMinY(),
                _chewingSeries.GetMinY()
            };
            var allMaxValues = new List<double?>
            {
                _ruminationSeries.GetMaxY(),
                _eatingSeries.GetMaxY(),
                _notActiveSeries.GetMaxY(),
                _activeSeries.GetMaxY(),
                _highActiveSeries.GetMaxY(),
                _chewingSeries.GetMaxY()
            };
            var min = allMinValues.Min() ?? -1;
            var max = allMaxValues.Max() ?? -1;

            if (max <= min) return;
            // Re-adds the left axis only if it is no longer attached to the plot model.
            if (_averageHoursAxis.PlotModel == null)
                PlotModel.Axes.Add(_averageHoursAxis);

            _averageHoursAxis.AbsoluteMinimum = _averageHoursAxis.Minimum = System.Math.Floor(min);
            _averageHoursAxis.AbsoluteMaximum = _averageHoursAxis.Maximum = System.Math.Ceiling(max);
        }

        private void CreateDateAxis()
        {
            _dateAxis = new DateTimeAxis
            {
                Position = AxisPosition.Bottom,
                Angle = 30.0,
                IntervalType = DateTimeIntervalType.Days,
                MinorIntervalType = DateTimeIntervalType.Hours,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
            };

            // Points are already in local time, so the labels show local times in the translated
            // format.
            _dateAxis.LabelFormatter = (d => DateTimeAxis.ToDateTime(d).ToString(Translations.Translations.DateTimeFormat_MediumDateTimeWithoutYear));
        }

        /// <summary>
        /// Fixed 0–60 with zoom and pan off. This range applies only until UpdateYAxisMinMax
        /// replaces it.
        /// </summary>
        private void CreateAverageMinutesAxis()
        {
            _averageHoursAxis = new LinearAxis
            {
                Key = "averageHours",
                Title = Translations.Translations.AverageNumberOfMinutesPerActivity,
                Position = AxisPosition.Left,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Minimum = 0,
                Maximum = 60,
                AbsoluteMaximum = 60, AbsoluteMinimum = 0,
                IsZoomEnabled = false,
                IsPanEnabled = false
            };
        }

        private void CreateTemperatureAxis()
        {
            var min = 0;
            var max = 40;
            // The 0–40 Celsius bounds are converted when Fahrenheit is on, then truncated to int.
            if (_fahrenheitEnabled)
            {
                min = (int)TemperatureConverter.CelsiusToFahrenheit(min);
                max = (int)TemperatureConverter.CelsiusToFahrenheit(max);
            }

            // This range is never refitted, so temperatures outside it fall off the chart.
            _temperatureAxis = new LinearAxis
            {
                Key = "temperatureAxis",
                Title = Translations.Translations.Temperature,
                Position = AxisPosition.Right,
                MajorGridlineColor = _backgroundColor,
                MajorStep = 5,
                MinorGridlineThickness = 0,
                Minimum = min,
                Maximum = max,
                AbsoluteMaximum = max, AbsoluteMinimum = min,
                IsZoomEnabled = false,
                IsPanEnabled = false
            };
        }

        private void CreateRuminationSeries()
        {
            // YAxisKey ties the series to the left axis. With interpolation off, the tracker snaps
            // to real points only.
            _ruminationSeries = new LineSeries
            {
                YAxisKey = "averageHours",
                Color = OxyColor.FromRgb(0, 125, 252),
                StrokeThickness = 2.0,
                MarkerSize = 3.0,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.Rumination
            };
        }

        private void CreateEatingSeries()
        {
            _eatingSeries = new LineSeries
            {
                YAxisKey = "averageHours",
                Color = OxyColor.FromRgb(41, 153, 0),
                StrokeThickness = 2.0,
                MarkerSize = 3.0,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.Eating
            };
        }

        private void CreateNotActiveSeries()
        {
            _notActiveSeries = new LineSeries
            {
                YAxisKey = "averageHours",
                Color = OxyColor.FromRgb(255, 255, 64),
                StrokeThickness = 2.0,
                MarkerSize = 3.0,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.NotActive
            };
        }

        private void CreateActiveSeries()
        {
            _activeSeries = new LineSeries
            {
                YAxisKey = "averageHours",
                Color = OxyColor.FromRgb(255, 165, 0),
                StrokeThickness = 2.0,
                MarkerSize = 3.0,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.Active
            };
        }

        private void CreateHighActiveSeries()
        {
            _highActiveSeries = new LineSeries
            {
                YAxisKey = "averageHours",
                Color = OxyColor.FromRgb(255, 0, 0),
                StrokeThickness = 2.0,
                MarkerSize = 3.0,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.HighActive
            };
        }

        private void CreateChewingSeries()
        {
            _chewingSeries = new LineSeries
            {
                YAxisKey = "averageHours",
                Color = OxyColor.FromRgb(123, 71, 36),
                StrokeThickness = 2.0,
                MarkerSize = 3.0,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.Chewing
            };
        }

        private void CreateTemperatureSeries()
        {
            // The only series on the right axis, through its key "temperatureAxis".
            _temperatureSeries = new LineSeries
            {
                YAxisKey = "temperatureAxis",
                Color = OxyColors.Black,
                StrokeThickness = 2.0,
                MarkerSize = 3.0,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.Temperature
            };
        }
    }
}
