using System;
using System.Globalization;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// Hands the tapped list item to the command instead of the event arguments.
    /// </summary>
    public class ItemTappedEventArgsToItemConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return (value as ItemTappedEventArgs)?.Item;
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
