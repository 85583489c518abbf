/*
 * Code-behind for a XAML page deriving from BasicView, whose markup is compiled at build time.
 */
using WelmeVel.Controls;
using WelmeVel.Core.Enumerations;
using WelmeVel.Core.Services;
using Xamarin.Forms;

using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.OrganisationConsent
{
	[XamlCompilation (XamlCompilationOptions.Compile)]
	public partial class OrganisationConsentPageView : BasicView
	{
		public OrganisationConsentPageView ()
		{
			// Builds the controls declared in the paired XAML, so named elements stay null until
			// it runs.
			InitializeComponent ();
		}
	}
}
