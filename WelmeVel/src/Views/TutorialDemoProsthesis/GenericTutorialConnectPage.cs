/*
 * Hosts the tutorial connect view full-screen and ignores the hardware back button.
 */
using Xamarin.Forms;

namespace WelmeVel.Views.TutorialDemoProsthesis
{
    public class GenericTutorialConnectPage : BasicStatusPage
    { 
        public GenericTutorialConnectPage()
        {
            MainContentView = new GenericTutorialConnectPageView();

            HideNavigationBar = true;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the page is not popped.
            return true;
        }
    }
}
