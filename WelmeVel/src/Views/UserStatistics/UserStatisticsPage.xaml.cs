/*
 * Root status page that shows a UserStatisticsView and notifies UserStatisticsViewModel each time
 * it appears, after the base page has subscribed and resumed.
 */
using MELTAZA.LANLEBEX.Core;
using WelmeVel.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.UserStatistics
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class UserStatisticsPage : BasicStatusPage
    {
        private readonly UserStatisticsViewModel userStatisticsViewModel;
        public UserStatisticsPage()
        {
            Title = "UserStatistics";
            // Enables the base page's press-again-to-exit back handling.
            IsRoot = true;

            userStatisticsViewModel = App.ViewModelLocator.UserStatisticsViewModel;
            MainContentView = new UserStatisticsView();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            userStatisticsViewModel.OnAppearing();
        }
    }
}
