using System;
using System.Globalization;
using Xamarin.Forms;

namespace BradaRio.ValueConverters
{
    /// <summary>
    /// Shows a management setting's number as the settings page does: negative means Off.
    /// </summary>
    public class SettingDoubleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is double d && d < 0 ? Translations.Translations.Off : $"{value:0.#}";
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
