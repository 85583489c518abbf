using System;
using System.Globalization;
using WelmeVel.Core.Models;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// A basic-set slot is ticked while one of its recordings is used (OkGreen, OkGreenStar).
    /// </summary>
    public class SetStateToIsCheckedConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is SetData.SetStates state && (state == SetData.SetStates.OkGreen || state == SetData.SetStates.OkGreenStar);
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
