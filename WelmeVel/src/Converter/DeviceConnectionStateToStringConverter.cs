using System;
using System.Globalization;
using Vienna.Core.Enumerations;
using WelmeVel.Extensions;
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
                    return AppTranslate.Translate("lbl_connection_state_connected");
                case ConnectionState.Connecting:
                case ConnectionState.Authenticating:
                case ConnectionState.Initializing:
                    return AppTranslate.Translate("connecting_dialog_title");
                case ConnectionState.Disconnecting:
                    return AppTranslate.Translate("lbl_connection_state_disconnecting");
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
