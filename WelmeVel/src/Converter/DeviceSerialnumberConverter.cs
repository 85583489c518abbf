using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// The serial number is the part of the discovered name after its last '_', e.g.
    /// "OB_X[2]_SN1234" gives "SN1234"; a name without '_' is shown whole.
    /// </summary>
    public class DeviceSerialnumberConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var name = value as string;
            if (string.IsNullOrEmpty(name))
            {
                return string.Empty;
            }

            return name.Substring(name.LastIndexOf('_') + 1).Trim();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
