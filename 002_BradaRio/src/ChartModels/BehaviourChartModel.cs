/*
 * Draws a stacked column chart of behaviour shares per day, with one category per date and five
 * stacked segments: rumination, eating, not active, active and high active. SetData sorts the
 * models by time and appends one axis label plus one column item per series at the same category
 * index. It then attaches the series on first use and calls UpdateDateAxisMinMaxAndOverlayText to
 * set the visible window or show the no-data text. Clear empties labels and items so the next
 * SetData starts again at index 0.
 */
using System.Collections.Generic;
using System.Linq;
using BradaRio.ChartModels;
using BradaRio.Models;
using BradaRio.Translations;
using OxyPlot;
using OxyPlot.Axes;
using OxyPlot.Series;
using Xamarin.Forms;

namespace BradaRio.ChartModels
{
    public class BehaviourChartModel : BaseChartModel
    {
        LinearAxis _percentageAxis;
        CategoryAxis _dateAxis;

        ColumnSeries _ruminatingSeries;
        ColumnSeries _eatingSeries;
        ColumnSeries _notActiveSeries;
        ColumnSeries _activeSeries;
        ColumnSeries _highActiveSeries;

        public BehaviourChartModel()
        {
            SetupLegend();

            CreateDateAxis();
            CreatePercentageAxis();

            // The series are attached to the plot in this creation order, which is the order their
            // segments stack.
            _ruminatingSeries = CreateColumnSeries(Translations.Translations.Rumination, OxyColor.FromRgb(0, 125, 252), OxyColors.White);
            _eatingSeries = CreateColumnSeries(Translations.Translations.Eating, OxyColor.FromRgb(41, 153, 0), OxyColors.Black);
            _notActiveSeries = CreateColumnSeries(Translations.Translations.NotActive, OxyColor.FromRgb(255, 255, 64), OxyColors.Black);
            _activeSeries = CreateColumnSeries(Translations.Translations.Active, OxyColor.FromRgb(255, 165, 0), OxyColors.White);
            _highActiveSeries = CreateColumnSeries(Translations.Translations.HighActive, OxyColor.FromRgb(255, 0, 0), OxyColors.Black);

            PlotModel.Axes.Add(_percentageAxis);
            PlotModel.Axes.Add(_dateAxis);
            PlotModel.PlotAreaBackground = OxyColors.LightGray;
            OverlayText = Translations.Translations.DataIsLoading;
        }

        /// <summary>
        /// Labels and items must be cleared together, because each item's category index is the
        /// label count at the time it was added.
        /// </summary>
        public void Clear()
        {
            _dateAxis.Labels.Clear();
            _ruminatingSeries.Items.Clear();
            _eatingSeries.Items.Clear();
            _notActiveSeries.Items.Clear();
            _activeSeries.Items.Clear();
            _highActiveSeries.Items.Clear();
            OverlayText = Translations.Translations.DataIsLoading;
        }

        public void SetData(List<BehaviourModel> data)
        {
            // Sorting makes the categories run chronologically left to right. If SetData is called
            // again without Clear, the new dates are appended after the existing ones.
            data = data.OrderBy(x => x.Time).ToList();
            data.ForEach(model =>
            {
                // Taking the index before adding the label keeps all five items of one model on
                // the same category as its date label.
                var index = _dateAxis.Labels.Count;
                var date = model.Time.ToString(Translations.Translations.DateTimeFormat_MediumDate);
                _dateAxis.Labels.Add(date);

                _ruminatingSeries.Items.Add(new ColumnItem(model.Ruminating, index));
                _eatingSeries.Items.Add(new ColumnItem(model.Eating, index));
                _notActiveSeries.Items.Add(new ColumnItem(model.NotActive, index));
                _activeSeries.Items.Add(new ColumnItem(model.Active, index));
                _highActiveSeries.Items.Add(new ColumnItem(model.HighActive, index));
            });

            // Attaching only series with no PlotModel keeps repeated SetData calls from adding a
            // series twice.
            if (_ruminatingSeries.PlotModel == null) PlotModel.Series.Add(_ruminatingSeries);
            if (_eatingSeries.PlotModel == null) PlotModel.Series.Add(_eatingSeries);
            if (_notActiveSeries.PlotModel == null) PlotModel.Series.Add(_notActiveSeries);
            if (_activeSeries.PlotModel == null) PlotModel.Series.Add(_activeSeries);
            if (_highActiveSeries.PlotModel == null) PlotModel.Series.Add(_highActiveSeries);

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

        void UpdateDateAxisMinMaxAndOverlayText()
        {
            // Category indices are read from the high-active series alone, since every series
            // receives one item per model. DefaultIfEmpty(-1) turns an empty series into -1, which
            // sends control to the no-data branch.
            var min = _highActiveSeries.Items.Select(item => item.CategoryIndex).DefaultIfEmpty(-1).Min();
            var max = _highActiveSeries.Items.Select(item => item.CategoryIndex).DefaultIfEmpty(-1).Max();
            if (max >= 0 && min >= 0)
            {
                _dateAxis.AbsoluteMinimum = min - 1;
                // The view window is nine units wide and ends one past the last category. For 14
                // days (indices 0–13) this gives maximum 14, minimum 5 and absolute minimum -1, so
                // the newest days show first and the user can pan back.
                _dateAxis.AbsoluteMaximum = _dateAxis.Maximum = max + 1;
                _dateAxis.Minimum = _dateAxis.Maximum - 9;
                // Reset drops any earlier user pan or zoom, so the window set above takes effect.
                _dateAxis.Reset();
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
            // GapWidth 0.5 leaves space between neighbouring columns.
            _dateAxis = new CategoryAxis
            {
                Position = AxisPosition.Bottom,
                Angle = 30,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                GapWidth = 0.5
            };
        }

        void CreatePercentageAxis()
        {
            // Fixed at 0–100 and not zoomable or pannable, with whole-number tick labels.
            _percentageAxis = new LinearAxis
            {
                Key = "percentage",
                Position = AxisPosition.Left,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                Minimum = 0,
                Maximum = 100,
                AbsoluteMaximum = 100,
                AbsoluteMinimum = 0,
                IsZoomEnabled = false,
                IsPanEnabled = false,
                LabelFormatter = (d) => $"{d:F0}"
            };
        }

        /// <summary>
        /// Every series stacks on the shared "percentage" axis and shows its value, rounded to a
        /// whole number, centred inside its segment in the given text colour.
        /// </summary>
        ColumnSeries CreateColumnSeries(string title, OxyColor fillColor, OxyColor textColor)
        {
            return new ColumnSeries
            {
                YAxisKey = "percentage",
                FillColor = fillColor,
                TextColor = textColor,
                Title = title,
                IsStacked = true,
                LabelPlacement = LabelPlacement.Middle,
                LabelFormatString = "{0:F0}",
            };
        }
    }
}
