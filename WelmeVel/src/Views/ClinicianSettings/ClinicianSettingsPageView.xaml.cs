/*
 * Code-behind for a Xamarin.Forms view whose XAML is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.ClinicianSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ClinicianSettingsPageView : BasicView
    {
        public ClinicianSettingsPageView()
        {
            // Builds the XAML-declared controls; named elements stay unset until this runs.
            InitializeComponent();
        }
    }
}
