/*
 * Holds one app-wide constant: a chart caching duration, in hours.
 */
namespace BradaRio
{
    public static class AppConfig
    {
        public const int ChartCachingDurationInHours = 1;
    }
}
