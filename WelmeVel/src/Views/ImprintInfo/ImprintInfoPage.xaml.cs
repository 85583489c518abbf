/*
 * Sets up a top-level status page titled "Imprint/Info" that shows an ImprintInfoView as its main
 * content.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.ImprintInfo
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public class ImprintInfoPage : BasicStatusPage
	{
		public ImprintInfoPage()
		{
			Title = "Imprint/Info";
			IsRoot = true;

			MainContentView = new ImprintInfoView();
		}
	}
}
