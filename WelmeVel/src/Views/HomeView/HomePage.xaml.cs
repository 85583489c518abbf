/*
 * Home page titled "Home" that shows a newly created HomeView as its main content.
 */
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.HomeView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class HomePage : BasicStatusPage
    {
        public HomePage()
        {
            Title = "Home";
            MainContentView = new HomeView();
        }
    }
}
