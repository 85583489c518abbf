using System;
using System.Globalization;
using WelmeVel.Api.AuthModels;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// Shows the state of an organisation invitation by its name.
    /// </summary>
    public class InvitationStateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is InvitationState state ? state.ToString() : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
