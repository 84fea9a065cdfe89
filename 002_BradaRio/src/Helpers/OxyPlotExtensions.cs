/*
 * Gives the minimum and maximum Y of a line series' points. An empty series yields 0, never null,
 * because DefaultIfEmpty(0) supplies a single zero before Min or Max.
 */
using System.Linq;
using OxyPlot;

namespace Helpers
{
    static class OxyPlotExtensions
    {
        // https://github.com/oxyplot/oxyplot/blob/bddf1603b38b52d5719c241c5eefdc98c4edf60e/Source/OxyPlot/Series/LineSeries.cs
        public static double? GetMinY(this OxyPlot.Series.LineSeries serie)
        {
            return serie.Points.Select(point => point.Y).DefaultIfEmpty(0).Min();
        }

        public static double? GetMaxY(this OxyPlot.Series.LineSeries serie)
        {
            return serie.Points.Select(point => point.Y).DefaultIfEmpty(0).Max();
        }
    }
}
