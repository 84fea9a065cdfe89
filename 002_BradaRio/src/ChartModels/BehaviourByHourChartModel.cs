/*
 * Builds a stacked column chart of behaviour percentages per time slot. Five column series
 * (rumination, eating, not active, active, high active) share one category axis along the top and
 * a fixed 0–100 axis on the left. The constructor only creates the axes and series; the series
 * join the plot the first time SetData runs. SetData sorts the records by time and appends one
 * category label plus one column item per series, all with the same category index, then sets the
 * visible category range and the overlay text. Clear empties labels and items so the next SetData
 * starts again at index 0.
 */
using OxyPlot.Axes;
using OxyPlot.Series;
using OxyPlot;
using System.Collections.Generic;
using BradaRio.Models;
using System.Linq;
using BradaRio.Utilities;
using Xamarin.Forms;

namespace BradaRio.ChartModels
{
    public class BehaviourByHourChartModel : BaseChartModel
    {
        LinearAxis _percentageAxis;
        CategoryAxis _dateAxis;

        /// <summary>
        /// All five series stack on the same category index, so the column for one time slot is the
        /// sum of their five values on the 0–100 axis.
        /// </summary>
        readonly ColumnSeries _ruminatingSeries;
        readonly ColumnSeries _eatingSeries;
        readonly ColumnSeries _notActiveSeries;
        readonly ColumnSeries _activeSeries;
        readonly ColumnSeries _highActiveSeries;

        public BehaviourByHourChartModel()
        {
            SetupLegend();

            CreateDateAxis();
            CreatePercentageAxis();

            _ruminatingSeries = CreateColumnSeries(BradaRio.Translations.Translations.Rumination, OxyColor.FromRgb(0, 125, 252), OxyColors.White);
            _eatingSeries = CreateColumnSeries(BradaRio.Translations.Translations.Eating, OxyColor.FromRgb(41, 153, 0), OxyColors.Black);
            _notActiveSeries = CreateColumnSeries(BradaRio.Translations.Translations.NotActive, OxyColor.FromRgb(255, 255, 64), OxyColors.Black);
            _activeSeries = CreateColumnSeries(BradaRio.Translations.Translations.Active, OxyColor.FromRgb(255,165,0), OxyColors.White);
            _highActiveSeries = CreateColumnSeries(BradaRio.Translations.Translations.HighActive, OxyColor.FromRgb(255, 0, 0), OxyColors.Black);

            PlotModel.Axes.Add(_percentageAxis);
            PlotModel.Axes.Add(_dateAxis);

            OverlayText = BradaRio.Translations.Translations.DataIsLoading;
        }

        public void Clear()
        {
            _dateAxis.Labels.Clear();
            _ruminatingSeries.Items.Clear();
            _eatingSeries.Items.Clear();
            _notActiveSeries.Items.Clear();
            _activeSeries.Items.Clear();
            _highActiveSeries.Items.Clear();

            OverlayText = BradaRio.Translations.Translations.DataIsLoading;
        }

        public void SetData(List<BehaviourModel> data)
        {
            // Sorting first makes the category index follow time order, so columns run left to
            // right in time order whatever order the caller passes.
            data = data.OrderBy(x => x.Time).ToList();


            data.ForEach((model) =>
            {
                // The index is the label count before adding, so each label and its five items
                // share one index. Calling SetData again without Clear appends after the existing
                // slots: with three labels already present, the next record gets index 3.
                var index = _dateAxis.Labels.Count;
                var label = model.Time.ToLocalTimeWrapper().ToString(BradaRio.Translations.Translations.DateTimeFormat_ShortTime);
                _dateAxis.Labels.Add(label);
                _ruminatingSeries.Items.Add(new ColumnItem(model.Ruminating, index));
                _eatingSeries.Items.Add(new ColumnItem(model.Eating, index));
                _notActiveSeries.Items.Add(new ColumnItem(model.NotActive, index));
                _activeSeries.Items.Add(new ColumnItem(model.Active, index));
                _highActiveSeries.Items.Add(new ColumnItem(model.HighActive, index));
            });

            // Series are attached here rather than in the constructor, and the PlotModel check
            // keeps later calls from adding the same series twice.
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

            UpdateDateAxisMinMaxAndOverlayText();

            PlotModel.PlotAreaBackground = OxyColors.LightGray;

            // Redrawing is posted to the main thread, and any exception thrown by the redraw is
            // discarded.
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

        void UpdateDateAxisMinMaxAndOverlayText()
        {
            // Only the high active series is read, which is enough because SetData adds one item
            // to every series per record. An empty series yields -1 for both min and max, which
            // selects the no-data branch.
            var min = _highActiveSeries.Items.Select(item => item.CategoryIndex).DefaultIfEmpty(-1).Min();
            var max = _highActiveSeries.Items.Select(item => item.CategoryIndex).DefaultIfEmpty(-1).Max();
            
            if (max >= 0 && min >= 0)
            {
                // Adds one category of margin on each side: indices 0..4 give an axis range of -1
                // to 5. The absolute bounds stop panning beyond that range.
                _dateAxis.AbsoluteMinimum = _dateAxis.Minimum = min - 1;
                _dateAxis.AbsoluteMaximum = _dateAxis.Maximum = max + 1;
                OverlayText = null;
            }
            else
            {
                OverlayText = BradaRio.Translations.Translations.NoDataAvailable;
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

        void CreateDateAxis()
        {
            _dateAxis = new CategoryAxis()
            {
                Position = AxisPosition.Top,
                Angle = 30,
                MajorGridlineStyle = LineStyle.Solid,
                MinorGridlineStyle = LineStyle.Dot,
                GapWidth = 0.5,
            };
        }

        void CreatePercentageAxis()
        {
            // The Key ties each ColumnSeries to this axis through YAxisKey, and zoom and pan are
            // disabled so the 0–100 range stays fixed.
            _percentageAxis = new LinearAxis()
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
                LabelFormatter = d => string.Format("{0:F0}", d)
            };
        }

        ColumnSeries CreateColumnSeries(string title, OxyColor fillColor, OxyColor textColor)
        {
            // Middle placement with F0 prints each segment's value, rounded to a whole number,
            // inside that segment; for example, 37.6 shows as 38.
            return new ColumnSeries()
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
