/*
 * Calibration page that hosts a UserCalibrationOverviewView and keeps DisableMenuSliding set only
 * while it is on screen.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.UserCalibrationOverview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class UserCalibrationOverviewPage : BasicStatusPage
    {
        public UserCalibrationOverviewPage()
        {
            Title = "Calibration";
            IsRoot = true;
            MainContentView = new UserCalibrationOverviewView();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            DisableMenuSliding = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            // Reverses the OnAppearing setting, so the flag is true only between this page
            // appearing and disappearing.
            DisableMenuSliding = false;
        }
    }
}
