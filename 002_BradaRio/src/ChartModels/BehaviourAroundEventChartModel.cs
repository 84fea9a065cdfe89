/*
 * Draws daily behavior values for the days around a cow event as six line series on a day-offset X
 * axis and an hours-per-day Y axis. The constructor sets up axes and series, and for Calving and
 * DryOff it adds horizontal target lines read from nutrition settings. It also shows a loading
 * overlay. The series join the plot only on the first SetBehaviour call. SetBehaviour refills all
 * series, fits the X axis to the data or shows a no-data overlay, fits the Y axis to the value
 * range and redraws on the UI thread. Clear empties the series and returns to the loading overlay
 * without touching the axes.
 */
using BradaRio.Enums;
using BradaRio.Helpers;
using BradaRio.Models;
using BradaRio.Translations;
using BradaRio.Utilities;
using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using System;
using System.Collections.Generic;
using System.Linq;
using Helpers;
using Xamarin.Forms;

namespace BradaRio.ChartModels
{
    public class BehaviourAroundEventChartModel : BaseChartModel
    {
        /// <summary>
        /// Added to the plot in the constructor; its range is replaced by the data range once data
        /// covering at least two distinct days arrives.
        /// </summary>
        private readonly LinearAxis _dayOffsetAxis;
        /// <summary>
        /// Starts fixed at 0 to 17 with zoom off; UpdateYAxisMinMax later resets it to the rounded
        /// data range.
        /// </summary>
        private readonly LinearAxis _hoursPerDayAxis;
        private readonly LineSeries _ruminatingSeries;
        private readonly LineSeries _eatingSeries;
        private readonly LineSeries _notActiveSeries;
        private readonly LineSeries _activeSeries;
        private readonly LineSeries _highActiveSeries;
        /// <summary>
        /// Holds the sum of eating and ruminating for each day.
        /// </summary>
        private readonly LineSeries _chewingSeries;
        /// <summary>
        /// Gold marker at day 0, the event itself; added to the plot only once data is shown.
        /// </summary>
        private readonly LineAnnotation _zeroLine;

        public BehaviourAroundEventChartModel(CowEvent cowEvent)
        {
            SetupLegend();
            PlotModel.PlotAreaBackground = OxyColors.LightGray;

            _hoursPerDayAxis = new LinearAxis
            {
                Title = Translations.Translations.HoursPerDay,
                Position = AxisPosition.Left,
                AbsoluteMinimum = 0,
                AbsoluteMaximum = 17,
                Minimum = 0,
                Maximum = 17,
                IsZoomEnabled = false,
                MajorGridlineStyle = LineStyle.Automatic,
                MinorStep = 1,
                MajorStep = 2
            };
            PlotModel.Axes.Add(_hoursPerDayAxis);

            _dayOffsetAxis = new LinearAxis
            {
                Title = String.Format(Translations.Translations.DaysAroundX, cowEvent.ToLocalizedString()),
                Position = AxisPosition.Bottom,
                AbsoluteMinimum = -25,
                AbsoluteMaximum = 25,
                MajorGridlineStyle = LineStyle.Automatic,
                MinorStep = 1,
                MajorStep = 5
            };
            PlotModel.Axes.Add(_dayOffsetAxis);

            _zeroLine = new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                LineStyle = LineStyle.Automatic,
                X = 0,
                Color = OxyColors.Gold,
                StrokeThickness = 4
            };

            _ruminatingSeries = CreateLineSeries(Translations.Translations.Rumination, OxyColorsBradaRio.Ruminating());
            _eatingSeries = CreateLineSeries(Translations.Translations.Eating, OxyColorsBradaRio.Eating());
            _notActiveSeries = CreateLineSeries(Translations.Translations.NotActive, OxyColorsBradaRio.NotActive());
            _activeSeries = CreateLineSeries(Translations.Translations.Active, OxyColorsBradaRio.Active());
            _highActiveSeries = CreateLineSeries(Translations.Translations.HighActive, OxyColorsBradaRio.HighActive());
            _chewingSeries = CreateLineSeries(Translations.Translations.Chewing, OxyColorsBradaRio.Chewing());

            OverlayText = Translations.Translations.DataIsLoading;

            // Nothing in this class removes the threshold lines, so they stay through Clear and
            // SetBehaviour.
            AddThresholdLines(cowEvent);
        }

        private void AddThresholdLines(CowEvent cowEvent)
        {
            // -1 marks a missing target and is also the default handed to GetSetting, so a read
            // that returns -1 draws no line. Events other than Calving and DryOff read no settings
            // and get no lines.
            double noValue = -1;
            double targetEatingDayMinMinutes = noValue;
            double targetRuminatingDayMinMinutes = noValue;

            switch (cowEvent)
            {
                case CowEvent.Calving:
                    targetEatingDayMinMinutes = SettingsUtil.GetSetting(SettingsCategories.Nutrition, SettingsTypes.TargetEatingCalving, noValue);
                    targetRuminatingDayMinMinutes = SettingsUtil.GetSetting(SettingsCategories.Nutrition, SettingsTypes.TargetRuminatingCalving, noValue);
                    break;
                case CowEvent.DryOff:
                    targetEatingDayMinMinutes = SettingsUtil.GetSetting(SettingsCategories.Nutrition, SettingsTypes.TargetEatingDry, noValue);
                    targetRuminatingDayMinMinutes = SettingsUtil.GetSetting(SettingsCategories.Nutrition, SettingsTypes.TargetRuminatingDry, noValue);
                    break;
            }

            if (targetEatingDayMinMinutes != noValue)
            {
                CreateThresholdLine(targetEatingDayMinMinutes, OxyColorsBradaRio.Eating());
            }
            if (targetRuminatingDayMinMinutes != noValue)
            {
                CreateThresholdLine(targetRuminatingDayMinMinutes, OxyColorsBradaRio.Ruminating());
            }
        }

        private void CreateThresholdLine(double threshold, OxyColor color)
        {
            // Dashed horizontal line at the target value on the Y axis, colored like the matching
            // series.
            LineAnnotation annotation = new LineAnnotation { Type = LineAnnotationType.Horizontal, LineStyle = LineStyle.Dash, Y = threshold, Color = color, StrokeThickness = 2 };
            PlotModel.Annotations.Add(annotation);
        }

        private static LineSeries CreateLineSeries(string title, OxyColor color, double strokeThickness = 2)
        {
            return new LineSeries
            {
                Title = title,
                Color = color,
                StrokeThickness = strokeThickness
            };
        }

        public void Clear()
        {
            // The series stay in the plot and the axes keep their last ranges; only the points and
            // the overlay are reset.
            _ruminatingSeries.Points.Clear();
            _eatingSeries.Points.Clear();
            _notActiveSeries.Points.Clear();
            _activeSeries.Points.Clear();
            _highActiveSeries.Points.Clear();
            _chewingSeries.Points.Clear();

            OverlayText = Translations.Translations.DataIsLoading;
        }

        public void SetBehaviour(List<BehaviorAroundEventModel> behaviorsAroundEvent)
        {
            _ruminatingSeries.Points.Clear();
            _eatingSeries.Points.Clear();
            _notActiveSeries.Points.Clear();
            _activeSeries.Points.Clear();
            _highActiveSeries.Points.Clear();
            _chewingSeries.Points.Clear();

            // Each model adds one point to every series at the same X, so all series share their X
            // values. Example: Eating 5 and Ruminating 8 on day -2 give the chewing point (-2,
            // 13).
            behaviorsAroundEvent.ForEach(model =>
            {
                _ruminatingSeries.Points.Add(new DataPoint(model.DaysAfterEvent, model.Ruminating));
                _eatingSeries.Points.Add(new DataPoint(model.DaysAfterEvent, model.Eating));
                _notActiveSeries.Points.Add(new DataPoint(model.DaysAfterEvent, model.NotActive));
                _activeSeries.Points.Add(new DataPoint(model.DaysAfterEvent, model.Active));
                _highActiveSeries.Points.Add(new DataPoint(model.DaysAfterEvent, model.HighActive));
                _chewingSeries.Points.Add(new DataPoint(model.DaysAfterEvent, model.Eating + model.Ruminating));
            });

            // Each series is added only on the first call; later calls reuse the already attached
            // series.
            if (_ruminatingSeries.PlotModel == null)
            {
                PlotModel.Series.Add(_ruminatingSeries);
            }
            if (_eatingSeries.PlotModel == null)
            {
                PlotModel.Series.Add(_eatingSeries);
            }
            if (_notActiveSeries.PlotModel == null)
            {
                PlotModel.Series.Add(_notActiveSeries);
            }
            if (_activeSeries.PlotModel == null)
            {
                PlotModel.Series.Add(_activeSeries);
            }
            if (_highActiveSeries.PlotModel == null)
            {
                PlotModel.Series.Add(_highActiveSeries);
            }
            if (_chewingSeries.PlotModel == null)
            {
                PlotModel.Series.Add(_chewingSeries);
            }

            // The axes are fitted after the points are filled, since both methods read the series.
            UpdateDateAxisMinMaxAndOverlayText();
            UpdateYAxisMinMax();

            // The redraw is posted to the main thread, and any exception thrown while invalidating
            // is swallowed, so a failed redraw leaves the old picture.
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

        private void UpdateDateAxisMinMaxAndOverlayText()
        {
            // The high-active series stands in for all series, as they share X values. With no
            // points, min and max both fall back to -1.
            var min = _highActiveSeries.Points.Select(item => item.X).DefaultIfEmpty(-1).Min();
            var max = _highActiveSeries.Points.Select(item => item.X).DefaultIfEmpty(-1).Max();
            // Fewer than two distinct days counts as no data: an empty list, a single day, or all
            // points on one day.
            var show = max > min;

            if (show)
            {
                if (_dayOffsetAxis.PlotModel == null)
                {
                    PlotModel.Axes.Add(_dayOffsetAxis);
                }

                if (_zeroLine.PlotModel == null)
                {
                    PlotModel.Annotations.Add(_zeroLine);
                }

                // One day of padding on each side, with absolute limits equal to the visible ones
                // so panning cannot leave the data. Example: days -10 to 20 give an axis from -11
                // to 21.
                _dayOffsetAxis.AbsoluteMinimum = _dayOffsetAxis.Minimum = min - 1;
                _dayOffsetAxis.AbsoluteMaximum = _dayOffsetAxis.Maximum = max + 1;

                OverlayText = null;
            }
            else
            {
                // The axis is added here too, but it keeps its previous range while the no-data
                // overlay is shown.
                if (_dayOffsetAxis.PlotModel == null)
                {
                    PlotModel.Axes.Add(_dayOffsetAxis);
                }

                OverlayText = Translations.Translations.NoDataAvailable;
            }
        }

        private void UpdateYAxisMinMax()
        {
            // LINQ Min and Max over nullable doubles skip nulls and return null only when all
            // values are null; then both fall back to -1 and the axis is left as it was.
            List<double?> mins = new List<double?> { _ruminatingSeries.GetMinY(), _eatingSeries.GetMinY(), _notActiveSeries.GetMinY(), _activeSeries.GetMinY(), _highActiveSeries.GetMinY(), _chewingSeries.GetMinY() };
            List<double?> maxs = new List<double?> { _ruminatingSeries.GetMaxY(), _eatingSeries.GetMaxY(), _notActiveSeries.GetMaxY(), _activeSeries.GetMaxY(), _highActiveSeries.GetMaxY(), _chewingSeries.GetMaxY() };
            var min = mins.Min() ?? -1;
            var max = maxs.Max() ?? -1;

            if (max > min)
            {
                if (_hoursPerDayAxis.PlotModel == null)
                {
                    PlotModel.Axes.Add(_hoursPerDayAxis);
                }

                // Rounded outward to whole hours: values from 0.4 to 13.2 give an axis from 0 to
                // 14.
                _hoursPerDayAxis.AbsoluteMinimum = _hoursPerDayAxis.Minimum = Math.Floor(min);
                _hoursPerDayAxis.AbsoluteMaximum = _hoursPerDayAxis.Maximum = Math.Ceiling(max);
            }
        }
    }
}
