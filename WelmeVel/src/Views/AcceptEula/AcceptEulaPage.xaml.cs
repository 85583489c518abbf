/*
 * Builds the page from its compiled XAML, then sets the base page's IsRoot and DisableMenuSliding
 * flags to true.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.AcceptEula
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class AcceptEulaPage : MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail.BasicPage
	{
		public AcceptEulaPage ()
		{
			InitializeComponent ();
			IsRoot = true;
			base.DisableMenuSliding = true;
		}
	}
}
