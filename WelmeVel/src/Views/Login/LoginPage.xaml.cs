/*
 * Builds a compiled Xamarin.Forms login page titled "Login", marked non-root, whose main content
 * is a new LoginView.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.Login
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class LoginPage : BasicStatusPage
    {
        public LoginPage()
        {
            this.Title = "Login";
            this.IsRoot = false;
            this.MainContentView = new LoginView();
        }
    }
}
