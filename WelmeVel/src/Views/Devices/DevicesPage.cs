/*
 * A root status page titled Devices, showing a DevicesView as its main content.
 */
using Xamarin.Forms.Xaml;
namespace WelmeVel.Views.Devices
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class DevicesPage : BasicStatusPage
    {
        public DevicesPage()
        {
            Title = "Devices";
            IsRoot = true;
            // Each page constructs its own new view instance.
            MainContentView = new DevicesView();
        }
    }
}
