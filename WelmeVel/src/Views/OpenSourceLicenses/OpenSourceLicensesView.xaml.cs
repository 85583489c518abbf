/*
 * Backs a Xamarin.Forms page whose XAML is compiled ahead of time and loaded when constructed.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.OpenSourceLicenses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenSourceLicensesView : BasicView
    {
        public OpenSourceLicensesView()
        {
            // Builds the controls declared in the paired XAML; without this call the page stays
            // empty.
            InitializeComponent();
        }
    }
}
