/*
 * Code-behind for a compiled XAML page that extends DeviceBindingBasicPage and builds its markup
 * on construction.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.Devices.DeviceBindingWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ProsthesisConfigurationPage : DeviceBindingBasicPage
    {
        public ProsthesisConfigurationPage()
        {
            // Generated from the XAML; without this call, none of the page's declared controls are
            // created.
            InitializeComponent();
        }
    }
}
