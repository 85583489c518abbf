using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// True when the bound value is set.
    /// </summary>
    public class NullCheckBoolConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value != null;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
