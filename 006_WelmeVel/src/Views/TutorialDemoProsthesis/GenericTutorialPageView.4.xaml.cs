using WelmeVel.Core.Helpers;
using WelmeVel.Core.ViewModels.TutorialDemoProsthesis;
using WelmeVel.Helpers;
using Vienna;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.TutorialDemoProsthesis
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class GenericTutorialPageView : BasicView
    {
    }
}
