/*
 * Opens a wizard page for entering a device PIN code and passes the chosen device to the page's
 * view model.
 */
using WelmeVel.Controls;
using WelmeVel.Core.Services;
using WelmeVel.Core.ViewModels;
using Vienna.Core.Model;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.Devices.DeviceBindingWizard
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class EnterPinCodePage : DeviceBindingBasicPage
    {
        public EnterPinCodePage(ObDevice selectedDevice)
        {
            // The following cast throws if BindingContext is not an EnterPinCodeViewModel once
            // InitializeComponent has run, and fails on null.
            InitializeComponent();
            ((EnterPinCodeViewModel)BindingContext).SelectedDevice = selectedDevice;
        }
    }
}
