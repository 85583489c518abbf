/*
 * Builds a calibration page on the shared status-page layout, with the back button hidden, a fixed
 * title and a calibration view as its content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Microsoft.AppCenter.Crashes;

namespace WelmeVel.Views.UserCalibration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserCalibrationPage : BasicStatusPage
    {   
        public UserCalibrationPage()
        {            
            NavigationBar.HideBackButton = true;
            Title = "User Calibration";
            MainContentView = new UserCalibrationView();            
        }
    }
}
