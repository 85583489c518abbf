/*
 * Wraps an OpenSourceLicensesView in a BasicPage, hiding the navigation bar and showing that view
 * as the page's main content.
 */
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.OpenSourceLicenses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class OpenSourceLicensesPage : BasicPage
    {
        public OpenSourceLicensesPage()
        {
            HideNavigationBar = true;
            // Each page instance creates its own view.
            MainContentView = new OpenSourceLicensesView();
        }
    }
}
