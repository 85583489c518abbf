/*
 * Xamarin.Forms content view whose layout comes from its build-time-compiled XAML markup.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.Devices.ReconnectionView
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class ReconnectionView : ContentView
	{
		public ReconnectionView()
		{
			// Builds the XAML-declared elements; without it the view stays empty.
			InitializeComponent ();
		}
	}
}
