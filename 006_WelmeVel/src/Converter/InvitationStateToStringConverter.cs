using System;
using System.Globalization;
using WelmeVel.Api.AuthModels;
using WelmeVel.Extensions;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// Shows the state of an organisation invitation by its translation.
    /// </summary>
    public class InvitationStateToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is InvitationState state ? AppTranslate.Translate("lbl_invitation_" + state) : string.Empty;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
