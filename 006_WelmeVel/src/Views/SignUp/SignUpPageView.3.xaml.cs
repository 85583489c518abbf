using GalaSoft.MvvmLight.Helpers;
using WelmeVel.Converters;
using WelmeVel.Helpers;
using WelmeVel.ViewModels.SignUp;
using Vienna.Core.Helpers;
using Vienna.Core.Views;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.SignUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class SignUpPageView : BasicView
    {
    }
}
