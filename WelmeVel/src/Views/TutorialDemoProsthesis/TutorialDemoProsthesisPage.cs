/*
 * Root page without a navigation bar that hosts a GenericTutorialPageView and returns true from
 * the hardware back button to keep the page open.
 */
using Xamarin.Essentials;
using Xamarin.Forms;

namespace WelmeVel.Views.TutorialDemoProsthesis
{
	public class TutorialDemoProsthesisPage : BasicStatusPage
	{
		public TutorialDemoProsthesisPage()
		{
			MainContentView = new GenericTutorialPageView();
			IsRoot = true;
			HideNavigationBar = true;
		}

		protected override bool OnBackButtonPressed()
		{
			return true;
		}
	}
}
