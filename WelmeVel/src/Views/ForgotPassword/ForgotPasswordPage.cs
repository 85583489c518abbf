/*
 * Sets up a Xamarin.Forms page titled "Forgot Password" that shows a ForgotPasswordView as its
 * main content.
 */
using Xamarin.Forms;

namespace WelmeVel.Views.ForgotPassword
{
    public class ForgotPasswordPage : BasicStatusPage
    {

        public ForgotPasswordPage()
        {

            Title = "Forgot Password";
            
            MainContentView = new ForgotPasswordView();

        }

    }
}
