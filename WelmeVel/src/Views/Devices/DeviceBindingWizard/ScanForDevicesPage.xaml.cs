/*
 * Page deriving from DeviceBindingBasicPage, whose XAML layout is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.Devices.DeviceBindingWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ScanForDevicesPage : DeviceBindingBasicPage
    {
        public ScanForDevicesPage()
        {
            // Creates the controls declared in the XAML, so they exist only after this call.
            InitializeComponent();
        }
    }
}
