namespace WelmeVel.Views.OTCalibrationOverview
{
    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTCalibrationOverviewView : BasicView
    {
    }
}
