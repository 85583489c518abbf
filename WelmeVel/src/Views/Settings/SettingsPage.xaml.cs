/*
 * Shows a root page titled "Settings" with a SettingsView as its content, and sets
 * DisableMenuSliding to true while the page is on screen and back to false when it leaves.
 */
namespace WelmeVel.Views.Settings
{
    using WelmeVel.Core;

    using Xamarin.Forms;
    using Xamarin.Forms.Xaml;

    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class SettingsPage : BasicStatusPage
    {
        public SettingsPage()
        {
            Title = "Settings";
            IsRoot = true;
            MainContentView = new SettingsView();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DisableMenuSliding = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Undoes the change made in OnAppearing, so the flag is only set while this page is
            // visible.
            DisableMenuSliding = false;
        }
    }
}
