/*
 * Builds a status page whose constructor sets its title, marks it as root, and supplies the
 * calibration overview view as main content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.OTCalibrationOverview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class OTCalibrationOverviewPage : BasicStatusPage
    {
        public OTCalibrationOverviewPage()
        {
            Title = "O&P Calibration";
            IsRoot = true;

            MainContentView = new OTCalibrationOverviewView();


        }
    }
}
