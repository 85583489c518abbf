/*
 * Code-behind for a statistics page. It sets the popup's content and footer templates and the
 * chart legend's item template, and takes its view model from the app's locator. It keeps four
 * period buttons mutually exclusive. It also remembers the range picked in a calendar, and when
 * the popup closes it hands that range's start and end dates to the view model.
 */
using System;
using WelmeVel.Core.ViewModels;
using Syncfusion.SfCalendar.XForms;
using Syncfusion.XForms.Buttons;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.UserStatistics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserStatisticsView : BasicView
    {
        private readonly UserStatisticsViewModel viewModel;
        /// <summary>
        /// Stays null until the calendar reports a range. It is not cleared when the popup closes,
        /// so closing again without a new pick resends the same range.
        /// </summary>
        private SelectionRange selectedRange;

        public UserStatisticsView()
        {
            InitializeComponent();
            controlPopupLayout.PopupView.ContentTemplate = new Xamarin.Forms.DataTemplate(LoadDataTemplate);
            controlPopupLayout.PopupView.FooterTemplate = CreatePopupFooterTemplate();
            controlDoughnutChart.Legend.ItemTemplate = CreateLegendItemTemplate();
            viewModel = App.ViewModelLocator.UserStatisticsViewModel;
            // Month is the period checked on first display.
            controlButtonMonth.IsChecked = true;
        }

        private void AlterableSolidityStateButton_Clicked(object sender, EventArgs e)
        {
            controlPopupLayout.IsOpen = false;
        }

        private void ControlSfCalendar_OnSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // The as-cast gives null when the selection is not a range, which drops any earlier
            // range so closing sends nothing.
            selectedRange = ((SfCalendar) sender)?.SelectedRange as SelectionRange;
        }

        private void FontButton_Clicked(object sender, EventArgs e)
        {
            var senderButton = sender as SfButton;
            // Each branch unchecks the other three buttons. A sender that is none of the four
            // leaves them as they are.
            if (senderButton == controlButtonDay)
            {
                controlButtonWeek.IsChecked = false;
                controlButtonMonth.IsChecked = false;
                controlButtonYear.IsChecked = false;
            }
            else if (senderButton == controlButtonWeek)
            {
                controlButtonMonth.IsChecked = false;
                controlButtonYear.IsChecked = false;
                controlButtonDay.IsChecked = false;
            }
            else if (senderButton == controlButtonMonth)
            {
                controlButtonWeek.IsChecked = false;
                controlButtonYear.IsChecked = false;
                controlButtonDay.IsChecked = false;
            }
            else if (senderButton == controlButtonYear)
            {
                controlButtonMonth.IsChecked = false;
                controlButtonWeek.IsChecked = false;
                controlButtonDay.IsChecked = false;
            }
            // Setting this after the unchecks makes sure the clicked button ends up checked,
            // whatever its own click did to it.
            if (senderButton != null) senderButton.IsChecked = true;
        }

        private void PopupLayout_Closed(object sender, EventArgs e)
        {
            if (selectedRange != null) viewModel.SelectionChangedAsync(selectedRange.StartDate, selectedRange.EndDate);
        }

        private void TapGestureRecognizer_Tapped(object sender, EventArgs e)
        {
            controlPopupLayout.IsOpen = true;
        }
    }
}
