/*
 * Builds a calibration page with no back button, takes its view model from the app-wide locator,
 * and can set that view model's Set from a navigation argument.
 */
using WelmeVel.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.OTCalibration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class OTCalibrationPage : BasicStatusPage
    {
        readonly OTCalibrationViewModel otCalibrationViewModel;
        public OTCalibrationPage()
        {
            NavigationBar.HideBackButton = true;
            this.otCalibrationViewModel = App.ViewModelLocator.OTCalibrationViewModel;
            Title = "O&P Calibration";
            MainContentView = new OTCalibrationView();
        }
        public OTCalibrationPage(object set) : this()
        {
            // Unboxes directly to int, so any argument that is not a boxed int throws
            // InvalidCastException.
            this.otCalibrationViewModel.Set = (int)set;
        }
    }
}
