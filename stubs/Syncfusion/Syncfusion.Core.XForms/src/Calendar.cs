// Stand-in for Syncfusion.SfCalendar.XForms: a range is picked with a start and an end date picker.
using System;
using Xamarin.Forms;

namespace Syncfusion.SfCalendar.XForms
{
    public enum ViewMode { MonthView }

    public enum SelectionMode { RangeSelection }

    public class SelectionRange
    {
        public SelectionRange(DateTime startDate, DateTime endDate)
        {
            StartDate = startDate;
            EndDate = endDate;
        }

        public DateTime StartDate { get; set; }
        public DateTime EndDate { get; set; }
    }

    public class SelectionChangedEventArgs : EventArgs
    {
    }

    public class MonthViewSettings
    {
        public Color CurrentMonthTextColor { get; set; }
        public Color DateSelectionColor { get; set; }
        public double DayFontSize { get; set; }
        public double DayHeaderFontSize { get; set; }
        public Color TodaySelectionTextColor { get; set; }
        public Color DayHeaderTextColor { get; set; }
        public Color HeaderTextColor { get; set; }
        public double HeaderFontSize { get; set; }
        public string HeaderFontFamily { get; set; }
        public string DayHeaderFontFamily { get; set; }
        public string DayCellFontFamily { get; set; }
    }

    public class YearViewSettings
    {
        public Color YearHeaderTextColor { get; set; }
        public Color MonthHeaderTextColor { get; set; }
    }

    public class SfCalendar : ContentView
    {
        public static readonly BindableProperty MinDateProperty = BindableProperty.Create(nameof(MinDate), typeof(DateTime), typeof(SfCalendar), DateTime.MinValue, propertyChanged: (b, o, n) => ((SfCalendar)b).ShowDates());
        public static readonly BindableProperty SelectedRangeProperty = BindableProperty.Create(nameof(SelectedRange), typeof(object), typeof(SfCalendar), null, BindingMode.TwoWay, propertyChanged: (b, o, n) => ((SfCalendar)b).ShowDates());

        private readonly DatePicker startPicker = new DatePicker();
        private readonly DatePicker endPicker = new DatePicker();
        private bool showing;

        public SfCalendar()
        {
            startPicker.DateSelected += (s, e) => Select();
            endPicker.DateSelected += (s, e) => Select();
            Content = new StackLayout { Children = { startPicker, endPicker } };
        }

        public event EventHandler<SelectionChangedEventArgs> SelectionChanged;

        public ViewMode ViewMode { get; set; }
        public bool ShowYearView { get; set; }
        public SelectionMode SelectionMode { get; set; }
        public MonthViewSettings MonthViewSettings { get; set; }
        public YearViewSettings YearViewSettings { get; set; }
        public DateTime MinDate { get => (DateTime)GetValue(MinDateProperty); set => SetValue(MinDateProperty, value); }
        public object SelectedRange { get => GetValue(SelectedRangeProperty); set => SetValue(SelectedRangeProperty, value); }

        private void ShowDates()
        {
            showing = true;
            if (MinDate > startPicker.MinimumDate) startPicker.MinimumDate = endPicker.MinimumDate = MinDate;
            if (SelectedRange is SelectionRange range)
            {
                startPicker.Date = range.StartDate;
                endPicker.Date = range.EndDate;
            }
            showing = false;
        }

        private void Select()
        {
            if (showing) return;
            var start = startPicker.Date;
            var end = endPicker.Date < start ? start : endPicker.Date;
            SelectedRange = new SelectionRange(start, end);
            SelectionChanged?.Invoke(this, new SelectionChangedEventArgs());
        }
    }
}
