/*
 * Code-behind page based on BasicView; it only loads its compiled XAML markup.
 */
using WelmeVel.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace WelmeVel.Views.ForgotPassword
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class ForgotPasswordView : BasicView
    {
        public ForgotPasswordView()
        {
            // Builds the controls declared in the XAML, so it must run before named elements are
            // used.
            InitializeComponent();
        }
    }
}
