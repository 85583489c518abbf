/*
 * Xamarin.Forms page code-behind whose layout comes from XAML compiled at build time.
 */
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.AccountSettings
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class AccountSettingsPageView : BasicView
    {
        public AccountSettingsPageView()
        {
            // Builds the controls declared in XAML.
            InitializeComponent();
        }
    }
}
