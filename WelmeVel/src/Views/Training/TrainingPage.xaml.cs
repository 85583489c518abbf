/*
 * Root page titled "Menü" that shows the training view as its content and returns true from the
 * hardware back button to keep the page open.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelmeVel.Views.TutorialDemoProsthesis;

namespace WelmeVel.Views.Training
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public class TrainingPage : BasicStatusPage
	{
		public TrainingPage()
		{
			IsRoot = true;

			Title = "Menü";

			MainContentView = new TrainingView();
		}

		protected override bool OnBackButtonPressed()
		{
			return true;
		}
	}
}
