using System;
using System.Globalization;
using Vienna.Core.Enumerations;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// Shows whether a known device is connected; a disconnected device shows nothing.
    /// </summary>
    public class DeviceConnectionStateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            switch (value as ConnectionState?)
            {
                case ConnectionState.Initialized:
                    return "Connected";
                case ConnectionState.Connecting:
                case ConnectionState.Authenticating:
                case ConnectionState.Initializing:
                    return "Connecting";
                case ConnectionState.Disconnecting:
                    return "Disconnecting";
                default:
                    return string.Empty;
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
