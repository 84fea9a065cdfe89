using System;
using System.Globalization;
using BradaRio.Utilities;
using Xamarin.Forms;

namespace BradaRio.ValueConverters
{
    /// <summary>
    /// Shows a UTC time from the server in the phone's local time; null stays null.
    /// </summary>
    public class LocalDateTimeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is DateTime dateTime ? dateTime.ToLocalTimeWrapper() : value;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
