/*
 * Builds a non-root settings page by placing a ClinicianSettingsPageView as the main content of a
 * BasicStatusPage.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.ClinicianSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ClinicianSettingsPage : BasicStatusPage
    {
        public ClinicianSettingsPage()
        {
            MainContentView = new ClinicianSettingsPageView();
            IsRoot = false;
        }
    }
}
