using Xamarin.Forms;
using Xamarin.Forms.Xaml;
namespace WelmeVel.Views.OpenSourceLicenses
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class OpenSourceLicensesView : WelmeVel.BasicView
    {
    }
}
