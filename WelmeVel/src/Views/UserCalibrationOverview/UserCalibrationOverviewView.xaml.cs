/*
 * Code-behind for a Xamarin.Forms page derived from BasicView, whose XAML is compiled at build
 * time.
 */
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.UserCalibrationOverview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class UserCalibrationOverviewView : BasicView
    {

        public UserCalibrationOverviewView()
        {
            // Builds the controls declared in the paired XAML.
            InitializeComponent();
        }
    }
}
