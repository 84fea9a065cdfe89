/*
 * Builds a time chart of activity, heat and rumination values, with two shaded bands on the heat
 * axis: a "suspect" band and, above it, a "heat" band. The constructor creates the axes, bands and
 * series but attaches only the axes to the plot. Each Set...Data method refills its own series and
 * attaches it on first use. It then calls UpdateDateAxisMinMaxAndOverlayText, which attaches both
 * bands once any series or event annotation has content and switches the overlay text between
 * loading, no-data and none. Every redraw is queued on the main thread, and any exception it
 * throws is swallowed.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BradaRio.Demo;
using BradaRio.Enums;
using BradaRio.Models;
using BradaRio.Services;
using BradaRio.Utilities;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xamarin.Forms;
using Splat;
using BradaRio.Translations;

namespace BradaRio.ChartModels
{
    public class ActivityChartModel : BaseChartModelWithCowEvents
    {
        /// <summary>
        /// Lower edge of the suspect band, in heat-axis units; its upper edge is driven by
        /// HeatLevel.
        /// </summary>
        public double SuspectLevel
        {
            get { return _suspectOverlay.MinimumY; }
            set { _suspectOverlay.MinimumY = value; }
        }

        /// <summary>
        /// Setting this moves the heat band's lower edge and the suspect band's upper edge
        /// together, so the two bands always meet without a gap or overlap.
        /// </summary>
        public double HeatLevel
        {
            get { return _heatOverlay.MinimumY; }
            set
            {
                _heatOverlay.MinimumY = value;
                _suspectOverlay.MaximumY = value;
            }
        }

        public TimeSpan DefaultTimeSpan => TimeSpan.FromDays(7);

        DateTimeAxis _dateAxis;

        LinearAxis _activityAxis;
        LinearAxis _heatAxis;

        RectangleAnnotation _suspectOverlay;
        RectangleAnnotation _heatOverlay;

        LineSeries _activitySeries;
        LineSeries _heatSeries;
        LineSeries _ruminationSeries;

        /// <summary>
        /// Read once in the constructor. When false, SetActivityData returns early, so the activity
        /// series is never filled or attached.
        /// </summary>
        bool _showActivity;

        public ActivityChartModel()
        {
            SetupLegend();

            CreateDateAxis();
            CreateActivityAxis();
            CreateHeatAxis();

            // Resolved through the Splat locator; in demo mode it is not consulted and activity
            // stays hidden.
            var settingsService = Locator.Current.GetService<SettingsService>();
            if (DemoState.DemoMode)
            {
                _showActivity = false;
            }
            else
            {
                _showActivity = settingsService.GetSetting("SettingShowActivityOnActivityChart", true);
            }

            CreateHeatOverlay();
            CreateSuspectOverlay();

            CreateHeatSeries();
            CreateActivitySeries();
            CreateRuminationSeries();

            // Only the axes go on the plot now; series and bands are attached lazily when data
            // arrives, so an empty chart shows just axes and overlay text.
            PlotModel.Axes.Add(_activityAxis);
            PlotModel.Axes.Add(_heatAxis);
            PlotModel.Axes.Add(_dateAxis);
            PlotModel.PlotAreaBackground = OxyColors.LightGray;
            OverlayText = Translations.Translations.DataIsLoading;

            // Must run after the bands exist, because both properties write straight into them.
            // With these values the suspect band spans 2.85 to 3.5 and the heat band starts at
            // 3.5.
            SuspectLevel = 2.85;
            HeatLevel = 3.5;
        }

        /// <summary>
        /// Empties the points but leaves series and bands attached, so the next Set...Data call
        /// reuses them rather than adding them again.
        /// </summary>
        public void Clear()
        {
            _activitySeries.Points.Clear();
            _heatSeries.Points.Clear();
            _ruminationSeries.Points.Clear();
            ClearEvents();
            OverlayText = Translations.Translations.DataIsLoading;
        }

        public void SetActivityData(List<DateTimeValue> activityData)
        {
            if (!_showActivity)
            {
                return;
            }

            _activitySeries.Points.Clear();
            // Times are converted to local time before becoming axis doubles. A null value becomes
            // NaN, which OxyPlot does not draw as a valid point, so the line breaks there.
            activityData.ForEach(value => _activitySeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()), value.Value ?? double.NaN)));
            // A series with no PlotModel has not been added yet; this check keeps repeated calls
            // from adding it twice.
            if (_activitySeries.PlotModel == null)
            {
                PlotModel.Series.Add(_activitySeries);
            }

            UpdateDateAxisMinMaxAndOverlayText();
            // UpdateDateAxisMinMaxAndOverlayText has already queued a redraw, so each call queues
            // two.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    PlotModel.InvalidatePlot(true);
                }
                catch
                {
                }
            });
        }

        public void SetHeatData(List<DateTimeValue> heatData)
        {
            _heatSeries.Points.Clear();
            heatData.ForEach(value => _heatSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()), value.Value ?? double.NaN)));
            if (_heatSeries.PlotModel == null)
            {
                PlotModel.Series.Add(_heatSeries);
            }

            UpdateDateAxisMinMaxAndOverlayText();
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    PlotModel.InvalidatePlot(true);
                }
                catch
                {
                }
            });
        }

        public void SetRuminationData(List<DateTimeValue> ruminationData)
        {
            _ruminationSeries.Points.Clear();
            // Rumination shares the 0–60 activity axis, so its values are rescaled. With the
            // defaults, a value of 1.2 plots at 1.2 * 30 + 10 = 46.
            var offset = SettingsUtil.GetSetting(SettingsCategories.CowMgr, SettingsTypes.ChartRuminationOffset, 10d);
            var multiplier = SettingsUtil.GetSetting(SettingsCategories.CowMgr, SettingsTypes.ChartRuminationMultiplier, 30d);
            foreach (var value in ruminationData)
            {
                // The lifted nullable arithmetic keeps a null value null, and it then plots as
                // NaN.
                var val = value.Value * multiplier + offset;
                _ruminationSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Time.ToLocalTimeWrapper()), val ?? double.NaN));
            }

            if (_ruminationSeries.PlotModel == null)
            {
                PlotModel.Series.Add(_ruminationSeries);
            }

            UpdateDateAxisMinMaxAndOverlayText();
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    PlotModel.InvalidatePlot(true);
                }
                catch
                {
                }
            });
        }

        /// <summary>
        /// Setting the absolute limits as well stops the user panning outside this range. One day
        /// is added to the end so the whole final day is visible. No redraw is queued here.
        /// </summary>
        public void SetMinMax(DateTime startTime, DateTime endTime)
        {
            _dateAxis.AbsoluteMinimum = _dateAxis.Minimum = DateTimeAxis.ToDouble(startTime.ToLocalTimeWrapper());
            _dateAxis.AbsoluteMaximum = _dateAxis.Maximum = DateTimeAxis.ToDouble(endTime.ToLocalTimeWrapper().AddDays(1));
        }

        void UpdateDateAxisMinMaxAndOverlayText()
        {
            // The bands are attached only once something is plotted, so an empty chart shows the
            // no-data text without coloured bands.
            if (_heatSeries.Points.Any() || _activitySeries.Points.Any() || _ruminationSeries.Points.Any() || EventAnnotations.Any())
            {
                if (_suspectOverlay.PlotModel == null)
                {
                    PlotModel.Annotations.Add(_suspectOverlay);
                }

                if (_heatOverlay.PlotModel == null)
                {
                    PlotModel.Annotations.Add(_heatOverlay);
                }

                OverlayText = null;
            }
            else
            {
                OverlayText = Translations.Translations.NoDataAvailable;
            }

            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    PlotModel.InvalidatePlot(true);
                }
                catch
                {
                }
            });
        }

        void CreateDateAxis()
        {
            _dateAxis = new DateTimeAxis
            {
                Position = AxisPosition.Bottom,
                Angle = 30,
                IntervalType = DateTimeIntervalType.Days,
                MinorIntervalType = DateTimeIntervalType.Hours,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot
            };
            // Tick labels are formatted through the translated date-time pattern, not the axis
            // default.
            _dateAxis.LabelFormatter = (d) =>
            {
                return DateTimeAxis.ToDateTime(d).ToString(Translations.Translations.DateTimeFormat_MediumDateTimeWithoutYear);
            };
        }

        void CreateActivityAxis()
        {
            // Fixed at 0–60 with zoom and pan disabled, so only the date axis responds to
            // gestures.
            _activityAxis = new LinearAxis
            {
                Key = "activity",
                Position = AxisPosition.Left,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Minimum = 0,
                Maximum = 60,
                AbsoluteMaximum = 60,
                AbsoluteMinimum = 0,
                IsZoomEnabled = false,
                IsPanEnabled = false
            };
        }

        void CreateHeatAxis()
        {
            // The heat series and both bands use this right-hand 0–12 scale through the "heat"
            // key.
            _heatAxis = new LinearAxis
            {
                Key = "heat",
                Position = AxisPosition.Right,
                MajorGridlineStyle = LineStyle.Solid,
                Minimum = 0,
                Maximum = 12,
                AbsoluteMaximum = 12,
                AbsoluteMinimum = 0,
                IsZoomEnabled = false,
                IsPanEnabled = false
            };
        }

        void CreateHeatOverlay()
        {
            // Drawn below the axes so the grid and lines stay visible on top of the fill. Its
            // upper edge is never set here.
            _heatOverlay = new RectangleAnnotation
            {
                YAxisKey = "heat",
                Text = Translations.Translations.CowEvent_Heat,
                TextHorizontalAlignment = OxyPlot.HorizontalAlignment.Left,
                Layer = AnnotationLayer.BelowAxes,
                Fill = OxyColor.FromRgb(84, 186, 84)
            };
        }

        void CreateSuspectOverlay()
        {
            _suspectOverlay = new RectangleAnnotation
            {
                YAxisKey = "heat",
                Text = Translations.Translations.Suspect,
                Layer = AnnotationLayer.BelowAxes,
                Fill = OxyColor.FromRgb(144, 238, 144)
            };
        }

        void CreateActivitySeries()
        {
            _activitySeries = new LineSeries
            {
                YAxisKey = "activity",
                Color = OxyColor.FromRgb(255, 0, 0),
                StrokeThickness = 2.0,
                MarkerSize = 3,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.Activity
            };
        }

        void CreateRuminationSeries()
        {
            // Uses the activity axis, which is why SetRuminationData rescales its values.
            _ruminationSeries = new LineSeries
            {
                YAxisKey = "activity",
                Color = OxyColor.FromRgb(0x40, 0xE0, 0xD0),
                StrokeThickness = 2.0,
                MarkerSize = 3,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.Rumination
            };
        }

        void CreateHeatSeries()
        {
            _heatSeries = new LineSeries
            {
                YAxisKey = "heat",
                Color = OxyColor.FromRgb(0, 0, 255),
                StrokeThickness = 2.0,
                MarkerSize = 3,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.HeatState
            };
        }
    }
}
