using System;
using System.Globalization;
using WelmeVel.Core.Extensions;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// Colour of a motion class (movement pattern) id.
    /// </summary>
    public class MotionClassToColorConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return System.Convert.ToInt32(value).ToMotionClassColor();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
