/*
 * Fixed RGB colours for the behaviour categories in OxyPlot charts. Each method returns an opaque
 * colour with the same value on every call, so chart series and legends stay consistent.
 */
using OxyPlot;

namespace Helpers
{
    static class OxyColorsBradaRio
    {
        public static OxyColor Ruminating()
        {
            return OxyColor.FromRgb(0, 125, 252);
        }

        public static OxyColor Eating()
        {
            return OxyColor.FromRgb(41, 153, 0);
        }

        public static OxyColor NotActive()
        {
            return OxyColor.FromRgb(255, 255, 64);
        }

        public static OxyColor Active()
        {
            return OxyColor.FromRgb(255, 165, 0);
        }

        public static OxyColor HighActive()
        {
            return OxyColor.FromRgb(255, 0, 0);
        }

        public static OxyColor Chewing()
        {
            return OxyColor.FromRgb(123, 71, 36);
        }
    }
}
