/*
 * Hands back-button presses on the calibration page first to the base view, then to its bound view
 * model.
 */
using WelmeVel.Core.Services;
using WelmeVel.Core.ViewModels;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.OTCalibration
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTCalibrationView : BasicView
    {
        public OTCalibrationView()
		{
            InitializeComponent();
        }

        public override bool OnBackButtonPressed()
        {
            // The view model is asked only when the base returns false; a missing or different
            // binding context yields false.
            return base.OnBackButtonPressed() || (BindingContext as OTCalibrationViewModel)?.OnBackButtonPressed() == true;
        }
    }
}
