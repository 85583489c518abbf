using System;
using System.Globalization;
using Vienna.Core.Model;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// Hands the selected device of a list to the command instead of the event arguments.
    /// </summary>
    public class ItemSelectedEventArgsToObDeviceConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as SelectedItemChangedEventArgs)?.SelectedItem as ObDevice;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
