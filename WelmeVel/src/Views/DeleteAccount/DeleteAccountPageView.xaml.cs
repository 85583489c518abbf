/*
 * Code-behind for a XAML page derived from BasicView; its constructor only loads the compiled
 * markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.DeleteAccount
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class DeleteAccountPageView : BasicView
    {
        public DeleteAccountPageView()
        {
            // Builds the controls declared in XAML; named elements stay null until this runs.
            InitializeComponent();
        }
    }
}
