/*
 * Code-behind for the user calibration page, which compiles its XAML and lets its view model
 * handle back presses the base page leaves unhandled.
 */
using WelmeVel.Core.ViewModels;

using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.UserCalibration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserCalibrationView : BasicView
    {
        public UserCalibrationView()
        {
            InitializeComponent();
        }

        public override bool OnBackButtonPressed()
        {
            // The view model is asked only when the base returns false; a missing or different
            // binding context counts as unhandled.
            return base.OnBackButtonPressed() || (BindingContext as UserCalibrationViewModel)?.OnBackButtonPressed() == true;
        }
    }
}
