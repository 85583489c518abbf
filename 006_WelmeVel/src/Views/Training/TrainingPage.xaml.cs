using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using WelmeVel.Views.TutorialMenu;
using WelmeVel.Core.Assets.Strings;
using WelmeVel.Models.UIModels.Buttons;
using WelmeVel.Models.Enum;
using WelmeVel.Views.TutorialDemoProsthesis;
using WelmeVel.Core.Models.Profile;
using WelmeVel.Views.Standard;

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

		/// <summary>
		/// Returning true swallows the back press, which keeps the user on this root menu page.
		/// </summary>
		protected override bool OnBackButtonPressed()
		{
			return true;
		}
	}
}
