using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// Ends a non-empty text with a line break, so an empty address field leaves no blank line.
    /// </summary>
    public class StringToStringWithNewLineConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var text = value?.ToString();
            return string.IsNullOrEmpty(text) ? string.Empty : text + Environment.NewLine;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
