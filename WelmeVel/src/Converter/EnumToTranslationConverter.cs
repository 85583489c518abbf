using System;
using System.Globalization;
using WelmeVel.Extensions;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// Shows an enum value by its translation; the key is the parameter followed by the value's name.
    /// </summary>
    public class EnumToTranslationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is Enum ? AppTranslate.Translate(parameter + value.ToString()) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
