/*
 * Charts chewing around a calving event, with the x-axis counting days relative to the event. It
 * shows a cow line, a group line, a group ± SD band and a gold vertical line at day 0. Each Set
 * method refills its series and skips entries whose value is null, then adds the series on its
 * first call. A null list leaves the series empty and unattached.
 * UpdateDateAxisMinMaxAndOverlayText is called separately; it sets the overlay, moves cow events
 * onto the day-offset axis or clears them, and queues a redraw. Clear resets every series and the
 * events and shows the loading overlay again.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using OxyPlot;
using OxyPlot.Annotations;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xamarin.Forms;
using Helpers;
using BradaRio.Models;
using BradaRio.ChartModels;

namespace BradaRio.ChartModels
{
    public class CowTransitionPeriodChartModel : BaseChartModelWithCowEvents
    {
        /// <summary>
        /// These bound the pannable x-range: 50 days before the event to 25 days after it.
        /// </summary>
        private readonly int _daysBeforeTransition = 50;
        private readonly int _daysAfterTransition = 25;

        private LinearAxis _dayOffsetAxis;
        private LinearAxis _averageHours;

        private LineSeries _cowSerie;
        private LineSeries _groupSerie;
        private AreaSeries _sdSerie;
        private LineAnnotation _zeroLine;

        public CowTransitionPeriodChartModel()
        {
            SetupLegend();
            CreateDayOffsetAxis();
            CreateZeroLine();
            CreateAverageHoursAxis();
            CreateCowSerie();
            CreateGroupSerie();
            CreateSDSerie();

            PlotModel.Axes.Add(_averageHours);
            PlotModel.Axes.Add(_dayOffsetAxis);
            PlotModel.Annotations.Add(_zeroLine);

            PlotModel.PlotAreaBackground = OxyColors.LightGray;
            OverlayText = Translations.Translations.DataIsLoading;

        }

        public void Clear()
        {
            _cowSerie.Points.Clear();
            _groupSerie.Points.Clear();
            _sdSerie.Points.Clear();
            _sdSerie.Points2.Clear();
            ClearEvents();
            OverlayText = Translations.Translations.DataIsLoading;
        }

        void CreateDayOffsetAxis()
        {
            // The view starts at −25 to 25 while the absolute minimum is −50. Days −50 to −25 can
            // be reached only by panning.
            _dayOffsetAxis = new LinearAxis
            {
                Title = string.Format(Translations.Translations.DaysAroundX, Translations.Translations.CowEvent_Calving),
                Position = AxisPosition.Bottom,
                AbsoluteMinimum = -_daysBeforeTransition,
                AbsoluteMaximum = _daysAfterTransition,
                Minimum = -_daysAfterTransition,
                Maximum = _daysAfterTransition,
                MajorGridlineStyle = LineStyle.Automatic,
                MinorStep = 1,
                MajorStep = 5
            };
        }

        void CreateAverageHoursAxis()
        {
            var minYValue = 0;
            // The hours axis here stops at 18, not 24, and its fixed limits with zoom and pan
            // disabled keep it still.
            var maxYValue = 18;
            _averageHours = new LinearAxis
            {
                Key = "averageHours",
                Position = AxisPosition.Left,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Minimum = minYValue,
                Maximum = maxYValue,
                AbsoluteMaximum = maxYValue,
                AbsoluteMinimum = minYValue,
                IsZoomEnabled = false,
                IsPanEnabled = false,
                Title = Translations.Translations.AverageNumberOfHoursPerActivity

            };
        }

        void CreateCowSerie()
        {
            _cowSerie = new LineSeries
            {
                YAxisKey = "averageHours",
                Color = OxyColor.FromRgb(0, 0, 0),
                StrokeThickness = 2.0,
                MarkerSize = 3,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.Chewing
            };
        }

        void CreateGroupSerie()
        {
            _groupSerie = new LineSeries
            {
                YAxisKey = "averageHours",
                Color = OxyColorsBradaRio.Chewing(),
                StrokeThickness = 2.0,
                MarkerSize = 3,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.Chewing + " " + Translations.Translations.Group,
            };
        }

        void CreateSDSerie()
        {
            _sdSerie = new AreaSeries
            {
                YAxisKey = "averageHours",
                Color = OxyColor.FromAColor(50, OxyColorsBradaRio.Chewing()),
                Color2 = OxyColor.FromAColor(50, OxyColorsBradaRio.Chewing()),
                Fill = OxyColor.FromAColor(50, OxyColorsBradaRio.Chewing()),
                StrokeThickness = 0,
                MarkerSize = 0,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.Chewing + " " + Translations.Translations.SD,
            };
        }

        void CreateZeroLine()
        {
            // A vertical line at X = 0 marks the event day on the day-offset axis.
            _zeroLine = new LineAnnotation
            {
                Type = LineAnnotationType.Vertical,
                LineStyle = LineStyle.Automatic,
                X = 0,
                Color = OxyColors.Gold,
                StrokeThickness = 4,
            };
        }

        /// <summary>
        /// Any non-null list clears the overlay, even an empty one. Only a null list shows the
        /// no-data text. The axis limits themselves are never changed here.
        /// </summary>
        public void UpdateDateAxisMinMaxAndOverlayText(List<CowTransitionPeriodPageModel> data)
        {

            if (data != null)
            {
                OverlayText = null;

                // The first entry with a timestamp is the reference: its date and its
                // DaysAfterEvent are passed on together so events can be placed relative to day 0.
                var calvingEvent = data.FirstOrDefault(d => d.Timestamp != null);
                if (calvingEvent != null)
                {
                    // The FirstOrDefault predicate ensures Timestamp is non-null here, so the cast
                    // succeeds.
                    var calvingDate = (DateTime)calvingEvent.Timestamp;
                    var dayOffset = calvingEvent.DaysAfterEvent;
                    ChangeEventsToDayOffsetXaXis(calvingDate, dayOffset);

                }
                else
                {
                    // Without any timestamp, event markers can't be positioned on the offset axis,
                    // so they are removed.
                    ClearEvents();
                }
            }
            else
            {
                OverlayText = Translations.Translations.NoDataAvailable;
            }

            // Queues the redraw on the UI thread, ignoring failures if the model has been torn
            // down.
            Device.BeginInvokeOnMainThread(() =>
            {
                try
                {
                    PlotModel.InvalidatePlot(true);
                }
                catch
                {
                    //most likely an ObjectDisposedException
                }
            });

        }

        public void SetCowSerie(List<CowTransitionPeriodPageModel> data)
        {

            _cowSerie.Points.Clear();

            // Null data check before enumerating over items
            if (data == null)
            {
                return;
            }

            data.ForEach(delegate (CowTransitionPeriodPageModel value)
            {
                // Entries with no cow value are skipped rather than plotted as zero. The line then
                // joins the neighboring points.
                if (value.ChewingCow != null)
                {
                    // Values are plotted as given, with no division by 60, on the hours axis.
                    _cowSerie.Points.Add(new DataPoint(value.DaysAfterEvent, (double)value.ChewingCow));
                }
            });

            if (_cowSerie.PlotModel == null)
            {
                PlotModel.Series.Add(_cowSerie);
            }
        }

        public void SetGroupSerie(List<CowTransitionPeriodPageModel> data)
        {

            _groupSerie.Points.Clear();

            // Null data check before enumerating over items
            if (data == null)
            {
                return;
            }

            data.ForEach(delegate (CowTransitionPeriodPageModel value)
            {

                if (value.ChewingGroup != null)
                {
                    _groupSerie.Points.Add(new DataPoint(value.DaysAfterEvent, (double)value.ChewingGroup));
                }
            });

            if (_groupSerie.PlotModel == null)
            {
                PlotModel.Series.Add(_groupSerie);
            }
        }

        public void SetSDSerie(List<CowTransitionPeriodPageModel> data)
        {

            _sdSerie.Points.Clear();
            _sdSerie.Points2.Clear();

            // Null data check before enumerating over items
            if (data == null)
            {
                return;
            }

            data.ForEach(delegate (CowTransitionPeriodPageModel value)
            {
                // The band has a point only where the group line has one. For example, group 8 and
                // SD 1.5 give an upper edge of 9.5 and a lower edge of 6.5.
                if (value.ChewingGroup != null)
                {
                    _sdSerie.Points.Add(new DataPoint(value.DaysAfterEvent, (double)value.ChewingGroup + (double)value.ChewingSD));
                    _sdSerie.Points2.Add(new DataPoint(value.DaysAfterEvent, (double)value.ChewingGroup - (double)value.ChewingSD));
                }
            });

            if (_sdSerie.PlotModel == null)
            {
                PlotModel.Series.Add(_sdSerie);
            }
        }
    }
}
