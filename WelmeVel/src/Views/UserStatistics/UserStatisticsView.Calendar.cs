/*
 * Builds a month-view calendar for picking a date range, styled from application resources, and
 * returns it as an object so it can be used as template content. Its earliest date and its
 * selected range are bound to the inherited binding context, and user selections go to a
 * selection-changed handler.
 */
using WelmeVel.Views.UserStatistics;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.SfChart.XForms;
using Syncfusion.SfRangeSlider.XForms;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using SelectionMode = Syncfusion.SfCalendar.XForms.SelectionMode;
using YearViewSettings = Syncfusion.SfCalendar.XForms.YearViewSettings;

namespace WelmeVel.Views.UserStatistics
{
    public partial class UserStatisticsView : BasicView
    {
        /// <summary>
        /// Creates a new calendar on each call, so each instance gets its own bindings and handler
        /// subscription.
        /// </summary>
        internal object LoadDataTemplate()
        {
            // All colours and fonts come from Application.Current.Resources, so a missing key or a
            // value of the wrong type throws here. ShowYearView false keeps the user in month
            // view.
            var controlSfCalendar = new SfCalendar
            {
                ViewMode = ViewMode.MonthView,
                WidthRequest = 300,
                ShowYearView = false,
                Margin = new Thickness(10),
                SelectionMode = SelectionMode.RangeSelection,
                MonthViewSettings = new MonthViewSettings
                {
                    CurrentMonthTextColor = (Color) Application.Current.Resources["DarkGray"],
                    DateSelectionColor = (Color) Application.Current.Resources["CalendarSelectedColor"],
                    DayFontSize = 14,
                    DayHeaderFontSize = 14,
                    TodaySelectionTextColor = (Color) Application.Current.Resources["DarkGray"],
                    DayHeaderTextColor = (Color) Application.Current.Resources["DarkGray"],
                    HeaderTextColor = (Color) Application.Current.Resources["DarkGray"],
                    HeaderFontSize = 18,
                    HeaderFontFamily = (string) Application.Current.Resources["SpecialFont"],
                    DayHeaderFontFamily = (string) Application.Current.Resources["StandardFont"],
                    DayCellFontFamily = (string) Application.Current.Resources["StandardFont"]
                },
                YearViewSettings = new YearViewSettings
                {
                    YearHeaderTextColor = (Color) Application.Current.Resources["DarkGray"],
                    MonthHeaderTextColor = (Color) Application.Current.Resources["DarkGray"]
                }
            };
            // These bindings name no source, so they resolve against the BindingContext the
            // calendar inherits. MinDate stops dates before FirstUploadDate from being selected.
            controlSfCalendar.SetBinding(SfCalendar.MinDateProperty, new Binding("FirstUploadDate"));
            // SelectedDates passes through SelectedRangeConverter to match the calendar's range
            // property type.
            controlSfCalendar.SetBinding(SfCalendar.SelectedRangeProperty, new Binding("SelectedDates", converter: (IValueConverter) Application.Current.Resources["SelectedRangeConverter"]));
            controlSfCalendar.SelectionChanged += ControlSfCalendar_OnSelectionChanged;

            return controlSfCalendar;
        }
    }
}
