/*
 * Builds an OxyPlot chart that shows, over a date axis, hours for rumination, eating, not active,
 * active, high active and chewing on a left axis, and temperature on a right axis. The constructor
 * reads the Fahrenheit setting once, creates the three axes, then the seven series, and adds only
 * the axes to the plot. SetNutritionData replaces every series' points from a list of
 * GroupOverview values, attaches the series on first use, recomputes axis ranges and the overlay
 * text, and then redraws on the main thread. Clear empties the series and events and shows the
 * loading text again.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;

using Splat;
using BradaRio.Core;
using BradaRio.Services;
using BradaRio.Models;
using Helpers;
using Utilities;
using Xamarin.Forms;
using BradaRio.Translations;

namespace BradaRio.ChartModels
{
    public class NutritionByDayChartModel
        : BaseChartModelWithGroupEvents
    {
        /// <summary>
        /// Its visible range is set from the data in UpdateDateAxisMinMaxAndOverlayText.
        /// </summary>
        DateTimeAxis _dateAxis;
        LinearAxis _averageHoursAxis;
        LinearAxis _temperatureAxis;
        LineSeries _highActiveSeries;
        LineSeries _activeSeries;
        LineSeries _notActiveSeries;
        LineSeries _eatingSeries;
        LineSeries _ruminationSeries;
        LineSeries _chewingSeries;
        LineSeries _temperatureSeries;
        /// <summary>
        /// Read once in the constructor and used both for the temperature axis range and for
        /// converting each point, so a later change to the setting does not affect an existing
        /// instance.
        /// </summary>
        readonly bool _fahrenheitEnabled;
        /// <summary>
        /// Used as the plot area background and as the temperature axis gridline color, so those
        /// gridlines blend into the background.
        /// </summary>
        readonly OxyColor _backgroundColor = OxyColors.LightGray;

        public NutritionByDayChartModel()
        {
            SetupLegend();

            var settings = Locator.Current.GetService<SettingsService>();
            _fahrenheitEnabled = settings.GetSetting<bool>("SettingFahrenheitEnabled", false);

            // Axes must be created before the series, because each Create*Series method reads an
            // axis Key; reversing the order would dereference a null axis.
            CreateDateAxis();
            CreateAverageHoursAxis();
            CreateTemperatureAxis();

            CreateRuminationSeries();
            CreateEatingSeries();
            CreateNotActiveSeries();
            CreateActiveSeries();
            CreateHighActiveSeries();
            CreateChewingSeries();
            CreateTemperatureSeries();


            // Series are not added here; SetNutritionData adds them the first time data arrives.
            PlotModel.Axes.Add(_averageHoursAxis);
            PlotModel.Axes.Add(_dateAxis);
            PlotModel.Axes.Add(_temperatureAxis);

            PlotModel.PlotAreaBackground = _backgroundColor;

            OverlayText = Translations.Translations.DataIsLoading;
        }

        public void Clear()
        {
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

        /// <summary>
        /// Replaces rather than appends: all seven series are emptied first. The list must not be
        /// null, since ForEach is called on it.
        /// </summary>
        public void SetNutritionData(List<GroupOverview> nutritionData)
        {
            _ruminationSeries.Points.Clear();
            _eatingSeries.Points.Clear();
            _notActiveSeries.Points.Clear();
            _activeSeries.Points.Clear();
            _highActiveSeries.Points.Clear();
            _chewingSeries.Points.Clear();
            _temperatureSeries.Points.Clear();

            nutritionData.ForEach(value =>
            {
                // Each input value yields one point per series at the same x, so every series ends
                // up with the same x values.
                _ruminationSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), value.Ruminating));
                _eatingSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), value.Eating));
                _notActiveSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), value.NotActive));
                _activeSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), value.Active));
                _highActiveSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), value.HighActive));
                // Chewing is derived as eating plus rumination, e.g. Eating 5.5 and Ruminating 7
                // give a point at 12.5.
                _chewingSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time), value.Eating + value.Ruminating));
                // Temperature is converted only when the Fahrenheit setting was on, matching the
                // range chosen in CreateTemperatureAxis.
                _temperatureSeries.Points.Add(_fahrenheitEnabled ? new DataPoint(DateTimeAxis.ToDouble(value.Time), TemperatureConverter.CelsiusToFahrenheit(value.Temperature))
                                                                 : new DataPoint(DateTimeAxis.ToDouble(value.Time), value.Temperature));
            });

            // A null PlotModel means the series is not yet attached, so repeated calls add each
            // series only once.
            if(_ruminationSeries.PlotModel == null) PlotModel.Series.Add(_ruminationSeries);
            if (_eatingSeries.PlotModel == null) PlotModel.Series.Add(_eatingSeries);
            if (_notActiveSeries.PlotModel == null) PlotModel.Series.Add(_notActiveSeries);
            if (_activeSeries.PlotModel == null) PlotModel.Series.Add(_activeSeries);
            if (_highActiveSeries.PlotModel == null) PlotModel.Series.Add(_highActiveSeries);
            if (_chewingSeries.PlotModel == null) PlotModel.Series.Add(_chewingSeries);
            if (_temperatureSeries.PlotModel == null) PlotModel.Series.Add(_temperatureSeries);

            // Axis ranges are computed after the points are filled, because both updates read the
            // series points.
            UpdateDateAxisMinMaxAndOverlayText();
            UpdateYAxisMinMax();

            // The redraw is posted to the main thread; InvalidatePlot(true) makes OxyPlot re-read
            // the series data, and any exception it throws is swallowed.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    PlotModel.InvalidatePlot(true);
                }
                catch { }
            });
        }

        void UpdateDateAxisMinMaxAndOverlayText()
        {
            // DefaultIfEmpty(-1) keeps Min and Max from throwing on an empty series and marks "no
            // data" with -1.
            var rumenMinX = _ruminationSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Min();
            var rumenMaxX = _ruminationSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Max();
            var highMinX = _highActiveSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Min();
            var highMaxX = _highActiveSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Max();

            // Only rumination and high active are checked. Every series gets the same x values
            // from the same list, so these two give the full range.
            var minX = Math.Min(rumenMinX, highMinX);
            var maxX = Math.Max(rumenMaxX, highMaxX);

            
            // Rejects empty data (−1) and a single timestamp, where minX equals maxX; for example,
            // one entry gives a zero width and shows NoDataAvailable.
            if (maxX > 0 && minX > 0 && Math.Abs(maxX - minX) > 0)
            {
                // Setting the absolute limits equal to the visible ones stops panning or zooming
                // beyond the data.
                _dateAxis.AbsoluteMinimum = _dateAxis.Minimum = minX;
                _dateAxis.AbsoluteMaximum = _dateAxis.Maximum = maxX;

                OverlayText = null;
            }
            else
            {
                OverlayText = Translations.Translations.NoDataAvailable;
            }
        }

        /// <summary>
        /// The temperature series is left out because it uses its own axis.
        /// </summary>
        void UpdateYAxisMinMax()
        {
            var minYSeries = new List<double?>() {
                _ruminationSeries.GetMinY(),
                _eatingSeries.GetMinY(),
                _notActiveSeries.GetMinY(),
                _activeSeries.GetMinY(),
                _highActiveSeries.GetMinY(),
                _chewingSeries.GetMinY()
            };

            var maxYSeries = new List<double?>() {
                _ruminationSeries.GetMaxY(),
                _eatingSeries.GetMaxY(),
                _notActiveSeries.GetMaxY(),
                _activeSeries.GetMaxY(),
                _highActiveSeries.GetMaxY(),
                _chewingSeries.GetMaxY()
            };

            // LINQ Min and Max over nullable doubles skip nulls and return null when none are
            // present; the fallback -1 then fails the check below, so the axis keeps its previous
            // range.
            var minY = minYSeries.Min() ?? -1;
            var maxY = maxYSeries.Max() ?? -1;

            // Floor and Ceiling round to whole hours, e.g. a min of 0.4 and a max of 16.2 give a
            // range of 0 to 17.
            if (maxY > minY)
            {
                // The axis is already added in the constructor, so this normally finds it attached
                // and does nothing.
                if (_averageHoursAxis.PlotModel == null) PlotModel.Axes.Add(_averageHoursAxis);

                _averageHoursAxis.AbsoluteMinimum = _averageHoursAxis.Minimum = Math.Floor(minY);
                _averageHoursAxis.AbsoluteMaximum = _averageHoursAxis.Maximum = Math.Ceiling(maxY);
            }
        }

        /// <summary>
        /// Bottom axis with labels at a 30 degree angle, formatted with the localized medium date
        /// pattern.
        /// </summary>
        void CreateDateAxis()
        {
            _dateAxis = new DateTimeAxis();
            _dateAxis.Position = AxisPosition.Bottom;
            _dateAxis.Angle = 30;
            _dateAxis.IntervalType = DateTimeIntervalType.Auto;
            _dateAxis.MinorIntervalType = DateTimeIntervalType.Auto;
            _dateAxis.MajorGridlineStyle = LineStyle.Solid;
            _dateAxis.MinorGridlineStyle = LineStyle.Dot;
            _dateAxis.LabelFormatter = (d) =>
            {
                return DateTimeAxis.ToDateTime(d).ToString(Translations.Translations.DateTimeFormat_MediumDate);
            };
        }

        /// <summary>
        /// Its 0 to 17 range is the default until UpdateYAxisMinMax replaces it with the data
        /// range; zoom and pan are disabled.
        /// </summary>
        void CreateAverageHoursAxis()
        {
            _averageHoursAxis = new LinearAxis();
            _averageHoursAxis.Key = "averageHours";
            _averageHoursAxis.Title = Translations.Translations.AverageNumberOfHoursPerActivity;
            _averageHoursAxis.Position = AxisPosition.Left;
            _averageHoursAxis.MajorGridlineStyle = LineStyle.Solid;
            _averageHoursAxis.MinorGridlineStyle = LineStyle.Dot;
            _averageHoursAxis.Minimum = 0;
            _averageHoursAxis.Maximum = 17;
            _averageHoursAxis.AbsoluteMaximum = 17;
            _averageHoursAxis.AbsoluteMinimum = 0;
            _averageHoursAxis.IsZoomEnabled = false;
            _averageHoursAxis.IsPanEnabled = false;
        }

        /// <summary>
        /// The range is 0 to 40 Celsius, converted when Fahrenheit is on; the int cast drops any
        /// fractional part of the converted bounds.
        /// </summary>
        void CreateTemperatureAxis()
        {
            var minTemperature = 0;
            var maxTemperature = 40;

            if (_fahrenheitEnabled)
            {
                minTemperature = (int)TemperatureConverter.CelsiusToFahrenheit(minTemperature);
                maxTemperature = (int)TemperatureConverter.CelsiusToFahrenheit(maxTemperature);
            }

            _temperatureAxis = new LinearAxis();
            _temperatureAxis.Key = "temperatureAxis";
            _temperatureAxis.Title = Translations.Translations.Temperature;
            _temperatureAxis.Position = AxisPosition.Right;
            _temperatureAxis.MajorGridlineColor = _backgroundColor;
            // Fixed 5-degree ticks; minor gridlines are hidden by a zero thickness.
            _temperatureAxis.MajorStep = 5;
            _temperatureAxis.MinorGridlineThickness = 0;
            _temperatureAxis.Minimum = minTemperature;
            _temperatureAxis.Maximum = maxTemperature;
            _temperatureAxis.AbsoluteMaximum = maxTemperature;
            _temperatureAxis.AbsoluteMinimum = minTemperature;
            _temperatureAxis.IsZoomEnabled = false;
            _temperatureAxis.IsPanEnabled = false;

        }

        /// <summary>
        /// The hours series share the same style: 2 px lines, size 3 markers, and no tracker
        /// interpolation, so the tracker reports only real points. They are bound to the left axis
        /// through YAxisKey.
        /// </summary>
        void CreateRuminationSeries()
        {
            _ruminationSeries = new LineSeries();
            _ruminationSeries.YAxisKey = _averageHoursAxis.Key;
            _ruminationSeries.Color = OxyColor.FromRgb(0, 125, 252);
            _ruminationSeries.StrokeThickness = 2;
            _ruminationSeries.MarkerSize = 3;
            _ruminationSeries.CanTrackerInterpolatePoints = false;
            _ruminationSeries.Title = Translations.Translations.Rumination;
        }

        void CreateEatingSeries()
        {
            _eatingSeries = new LineSeries();
            _eatingSeries.YAxisKey = _averageHoursAxis.Key;
            _eatingSeries.Color = OxyColor.FromRgb(41, 153, 0);
            _eatingSeries.StrokeThickness = 2;
            _eatingSeries.MarkerSize = 3;
            _eatingSeries.CanTrackerInterpolatePoints = false;
            _eatingSeries.Title = Translations.Translations.Eating;
        }

        void CreateNotActiveSeries()
        {
            _notActiveSeries = new LineSeries();
            _notActiveSeries.YAxisKey = _averageHoursAxis.Key;
            _notActiveSeries.Color = OxyColor.FromRgb(255, 255, 64);
            _notActiveSeries.StrokeThickness = 2;
            _notActiveSeries.MarkerSize = 3;
            _notActiveSeries.CanTrackerInterpolatePoints = false;
            _notActiveSeries.Title = Translations.Translations.NotActive;
        }

        void CreateActiveSeries()
        {
            _activeSeries = new LineSeries();
            _activeSeries.YAxisKey = _averageHoursAxis.Key;
            _activeSeries.Color = OxyColor.FromRgb(255, 165, 0);
            _activeSeries.StrokeThickness = 2;
            _activeSeries.MarkerSize = 3;
            _activeSeries.CanTrackerInterpolatePoints = false;
            _activeSeries.Title = Translations.Translations.Active;
        }

        void CreateHighActiveSeries()
        {
            _highActiveSeries = new LineSeries();
            _highActiveSeries.YAxisKey = _averageHoursAxis.Key;
            _highActiveSeries.Color = OxyColor.FromRgb(255, 0, 0);
            _highActiveSeries.StrokeThickness = 2;
            _highActiveSeries.MarkerSize = 3;
            _highActiveSeries.CanTrackerInterpolatePoints = false;
            _highActiveSeries.Title = Translations.Translations.HighActive;
        }

        /// <summary>
        /// Plots the derived eating plus rumination sum on the hours axis.
        /// </summary>
        void CreateChewingSeries()
        {
            _chewingSeries = new LineSeries();
            _chewingSeries.YAxisKey = _averageHoursAxis.Key;
            _chewingSeries.Color = OxyColor.FromRgb(123, 71, 36);
            _chewingSeries.StrokeThickness = 2;
            _chewingSeries.MarkerSize = 3;
            _chewingSeries.CanTrackerInterpolatePoints = false;
            _chewingSeries.Title = Translations.Translations.Chewing;
        }

        /// <summary>
        /// Bound to the right axis by its key, so temperature values do not affect the hours axis
        /// range.
        /// </summary>
        void CreateTemperatureSeries()
        {
            _temperatureSeries = new LineSeries();
            _temperatureSeries.YAxisKey = _temperatureAxis.Key;
            _temperatureSeries.Color = OxyColors.Black;
            _temperatureSeries.StrokeThickness = 2;
            _temperatureSeries.MarkerSize = 3;
            _temperatureSeries.CanTrackerInterpolatePoints = false;
            _temperatureSeries.Title = Translations.Translations.Temperature;
        }
    }
}
