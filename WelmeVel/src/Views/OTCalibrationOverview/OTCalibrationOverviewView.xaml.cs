/*
 * Code-behind for a Xamarin.Forms view derived from BasicView, whose constructor loads its
 * compiled XAML markup.
 */
using System.ComponentModel;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.OTCalibrationOverview
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OTCalibrationOverviewView : BasicView
    {
        public OTCalibrationOverviewView()
        {
            // Builds the XAML-declared elements; named controls are usable only after this call.
            this.InitializeComponent();
        }

        private async void RerecordingInfoLayout_OnPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
        }
    }
}
