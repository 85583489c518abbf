using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.ImprintInfo
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ImprintInfoView : BasicView
	{
	}
}
