/*
 * Sets up a root page that shows a ManualControlView and blocks menu sliding only while the page
 * is on screen.
 */
using WelmeVel.Views.ManualControl;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.ManualControl
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ManualControlPage : BasicStatusPage
    {
        public ManualControlPage()
        {
            Title = "ManualControl";
            IsRoot = true;
            MainContentView = new ManualControlView();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            DisableMenuSliding = true;
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Cleared on leaving, so pages shown afterwards get sliding back.
            DisableMenuSliding = false;
        }
    }
}
