/*
 * Shows the country selection view as a page without a navigation bar, and turns menu sliding back
 * on once the page leaves the screen.
 */
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using Xamarin.Forms;

namespace WelmeVel.Views.SelectCountry
{
    public class SelectCountryPage : BasicPage
    {
        public SelectCountryPage()
        {
            MainContentView = new SelectCountryView();
            HideNavigationBar = true;
        }
        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            // Runs after the base handler each time the page disappears.
            DisableMenuSliding = false;
        }
    }
}
