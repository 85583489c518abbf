namespace WelmeVel.Views.TutorialDemoProsthesis;

using WelmeVel.Controls;

using Xamarin.Forms.Xaml;

[XamlCompilation(XamlCompilationOptions.Compile)]
public partial class GenericTutorialConnectPageView : BasicView
{
    public GenericTutorialConnectPageView()
    {
        // Builds the XAML content; its binding context comes from App.ViewModelLocator.
        this.InitializeComponent();
    }
}
