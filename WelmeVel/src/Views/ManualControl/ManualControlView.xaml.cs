/*
 * Code-behind for a XAML-defined view whose markup is compiled at build time.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.ManualControl
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ManualControlView : BasicView
	{
		public ManualControlView ()
		{
			// Builds the controls declared in the paired XAML, so it must run before they are
			// used.
			InitializeComponent ();
		}
	}
}
