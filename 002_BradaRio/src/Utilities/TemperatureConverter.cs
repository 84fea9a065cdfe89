/*
 * Converts Celsius to Fahrenheit; for example, 20 °C gives 68 °F.
 */
namespace Utilities
{
    public static class TemperatureConverter
    {
        public static double CelsiusToFahrenheit(double celsius)
        {
            return (celsius * 9 / 5) + 32;
        }
    }
}
