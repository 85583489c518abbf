using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.TutorialDemoProsthesis {

   [XamlCompilation (XamlCompilationOptions.Compile)]
    public partial class GenericTutorialPageView : BasicView {
    }
}
