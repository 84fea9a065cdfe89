/*
 * Charts one animal's daily chewing time in hours against its group's, with a shaded band of group
 * value ± SD, on a date axis. The constructor adds only the axes. Each Set method refills its own
 * series and adds it to the plot on its first call. The animal and group setters then recompute
 * the visible date range and overlay text. SetSDSerie does neither, so its changes appear at the
 * next redraw. Clear empties every series and shows the loading overlay again until new data
 * arrives.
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

namespace BradaRio.ChartModels
{
    public class CowNutritionChartModel : BaseChartModelWithCowEvents
    {
        private DateTimeAxis _dateAxis;
        private LinearAxis _averageHours;

        private LineSeries _animalChewingSeries;
        private LineSeries _groupChewingSeries;
        private AreaSeries _sdSerie;

        public CowNutritionChartModel()
        {
            SetupLegend();
            CreateDateAxis();
            CreateAverageHoursAxis();
            CreateAnimalChewingSeries();
            CreateGroupChewingSeries();
            CreateSDSerie();

            PlotModel.Axes.Add(_averageHours);
            PlotModel.Axes.Add(_dateAxis);

            PlotModel.PlotAreaBackground = OxyColors.LightGray;
            OverlayText = Translations.Translations.DataIsLoading;
        }

        public void Clear()
        {
            _animalChewingSeries.Points.Clear();
            _groupChewingSeries.Points.Clear();
            _sdSerie.Points.Clear();
            _sdSerie.Points2.Clear();
            ClearEvents();
            OverlayText = Translations.Translations.DataIsLoading;
        }

        void CreateDateAxis()
        {
            _dateAxis = new DateTimeAxis()
            {
                Position = AxisPosition.Bottom,
                Angle = 30,
                IntervalType = DateTimeIntervalType.Days,
                MajorStep = 1,
                MinorStep = 1,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
            };

            // Turns an axis value back into a DateTime and formats it as a translated medium date,
            // giving one label per day because the steps are 1 day.
            _dateAxis.LabelFormatter = (double d) =>
            {
                return DateTimeAxis
                                .ToDateTime(d)
                                .ToString(Translations.Translations.DateTimeFormat_MediumDate);
            };
        }

        void CreateAverageHoursAxis()
        {
            // The range is fixed at 0–24 because values are hours per day. Equal absolute limits
            // and disabled zoom and pan keep the axis from moving.
            var minYValue = 0;
            var maxYValue = 24;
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

        void CreateAnimalChewingSeries()
        {
            _animalChewingSeries = new LineSeries
            {
                YAxisKey = "averageHours",
                Color = OxyColor.FromRgb(0, 0, 0),
                StrokeThickness = 2.0,
                MarkerSize = 3,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.Chewing
            };
        }

        void CreateGroupChewingSeries()
        {
            _groupChewingSeries = new LineSeries
            {
                YAxisKey = "averageHours",
                Color = OxyColorsBradaRio.Chewing(),
                StrokeThickness = 2.0,
                MarkerSize = 3,
                CanTrackerInterpolatePoints = false,
                Title = Translations.Translations.Chewing + " " + Translations.Translations.Group,
            };

            OxyPlotExtensions.GetMaxY(_groupChewingSeries);
        }

        void CreateSDSerie()
        {
            // An AreaSeries fills between Points (upper edge) and Points2 (lower edge); SetSDSerie
            // fills both lists.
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

        /// <summary>
        /// DefaultIfEmpty(-1) turns an empty series into -1, which makes minX -1. So the axis range
        /// changes only when both series have points and their dates span more than zero.
        /// </summary>
        void UpdateDateAxisMinMaxAndOverlayText()
        {

            var minXGroup = _groupChewingSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Min();
            var maxXGroup = _groupChewingSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Max();

            var minXAnimal = _animalChewingSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Min();
            var maxXAnimal = _animalChewingSeries.Points.Select(point => point.X).DefaultIfEmpty(-1).Max();

            var minX = Math.Min(minXGroup, minXAnimal);
            var maxX = Math.Max(maxXGroup, maxXAnimal);

            if (maxX >= 0 && minX >= 0 && (Math.Abs(maxX - minX)) > 0)
            {
                // Pins the pannable limits to the first and last date in the data.
                _dateAxis.AbsoluteMinimum = _dateAxis.Minimum = minX;
                _dateAxis.AbsoluteMaximum = _dateAxis.Maximum = maxX;
                // Initially shows the last seven days, because DateTimeAxis values are counted in
                // days. For example, data running from day 100 to day 130 gives a view of 123–130,
                // and earlier days can be reached by panning.
                _dateAxis.Minimum = _dateAxis.Maximum - 7.0;
            }

            // A null value removes the overlay through the base setter. The no-data text appears
            // only when both series are empty.
            OverlayText = _groupChewingSeries.Points.Any() || _animalChewingSeries.Points.Any()
                ? null : Translations.Translations.NoDataAvailable;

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
        /// <summary>
        /// Requires a non-null list. Replaces every point of the animal series.
        /// </summary>
        public void SetCowNutritionData(List<CowNutritionDto> cowNutritionData){
            
            _animalChewingSeries.Points.Clear();

            cowNutritionData.ForEach( delegate(CowNutritionDto value)
            {
                // Timestamp.Date drops the time so each point sits on its day. Dividing by 60 fits
                // the hours axis; for example, 450 becomes 7.5.
                _animalChewingSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Timestamp.Date), value.Chewing/60.0));
            });

            // A series has no PlotModel until it is added, so it is added only once no matter how
            // often data is set.
            if (_animalChewingSeries.PlotModel == null)
            {
                PlotModel.Series.Add(_animalChewingSeries);    
            }

            UpdateDateAxisMinMaxAndOverlayText();    
            
        }

        public void SetGroupNutritionData(List<GroupNutritionDto> groupNutritionData){
            
            _groupChewingSeries.Points.Clear();

            groupNutritionData.ForEach( delegate(GroupNutritionDto value)
            {
                _groupChewingSeries.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Timestamp.Date), value.Chewing/60.0));
            });

            if (_groupChewingSeries.PlotModel == null)
            {
                PlotModel.Series.Add(_groupChewingSeries);    
            }

            UpdateDateAxisMinMaxAndOverlayText();
        }

        /// <summary>
        /// Upper edge is (Chewing + ChewingSD) / 60 and lower edge is (Chewing − ChewingSD) / 60.
        /// For example, 480 and 60 give 9 and 7. A null list leaves the band empty and returns
        /// before the series is added.
        /// </summary>
        public void SetSDSerie(List<GroupNutritionDto> groupNutritionData)
        {

            _sdSerie.Points.Clear();
            _sdSerie.Points2.Clear();

            // Null data check before enumerating over items
            if (groupNutritionData == null)
            {
                return;
            }

            groupNutritionData.ForEach(delegate (GroupNutritionDto value)
            {
                _sdSerie.Points.Add(new DataPoint(DateTimeAxis.ToDouble(value.Timestamp.Date), (value.Chewing + value.ChewingSD) / 60.0));
                _sdSerie.Points2.Add(new DataPoint(DateTimeAxis.ToDouble(value.Timestamp.Date), (value.Chewing - value.ChewingSD) / 60.0));
            });

            if (_sdSerie.PlotModel == null)
            {
                PlotModel.Series.Add(_sdSerie);
            }
        }
    }
}
