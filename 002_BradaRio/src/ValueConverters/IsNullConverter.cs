/*
 * Binding converter that returns true when the bound value is null and false otherwise, whatever
 * the target type or parameter; converting back is not supported and throws.
 */
using System;
using System.Globalization;
using Xamarin.Forms;

namespace BradaRio.ValueConverters
{
    public class IsNullConverter : IValueConverter
    {
        #region IValueConverter implementation

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value == null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
