using System;
using System.Globalization;
using WelmeVel.Extensions;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// A device the user has not named is shown as "device" in the current language.
    /// </summary>
    public class EmptyDeviceNameConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var name = value as string;
            return string.IsNullOrWhiteSpace(name) ? AppTranslate.Translate("device") : name;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
