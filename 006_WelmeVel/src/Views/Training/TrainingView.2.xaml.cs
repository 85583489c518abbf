using Vienna.Api.Responses;
using Vienna.Responses;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.Training
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public partial class TrainingView : BasicView
    {
    }
}
