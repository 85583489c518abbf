/*
 * Sets up a root login page with swipe transitions, running the view model's appearing logic
 * before its content view is attached.
 */
using Xamarin.Forms;

using Xamarin.Forms.Xaml;
namespace WelmeVel.Views.MyEvvodorLogin
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class MyEvvodorLoginPage : BasicStatusPage
{
	public MyEvvodorLoginPage()
	{
		// This runs in the constructor, so it runs once per page instance.
		App.ViewModelLocator.MyEvvodorLoginViewModel.OnAppearing();
		IsRoot = true;

		this.TransitionType = MELTAZA.LANLEBEX.StandardControls.Navigation.TransitionType.Swipe;

		this.MainContentView = new MyEvvodorLoginPageView();

	}
  }
}
