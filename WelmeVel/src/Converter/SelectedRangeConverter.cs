using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Syncfusion.SfCalendar.XForms;
using Xamarin.Forms;

namespace WelmeVel.Converter
{
    /// <summary>
    /// Between the selected days (first and last) and the calendar's selection range.
    /// </summary>
    public class SelectedRangeConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var dates = value as IList<DateTime>;
            if (dates == null || dates.Count == 0)
            {
                return null;
            }

            return new SelectionRange(dates.Min(), dates.Max());
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            return value is SelectionRange range ? new List<DateTime> { range.StartDate, range.EndDate } : new List<DateTime>();
        }
    }
}
