using Microsoft.AppCenter;
using Microsoft.AppCenter.Analytics;
using Microsoft.AppCenter.Crashes;
using WelmeVel.Core.Interfaces;
using WelmeVel.Core.Models;
using WelmeVel.Core.ViewModels;
using WelmeVel.Development;
using WelmeVel.Views;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail.Interfaces;
using Syncfusion.Licensing;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class App : MasterDetailApplication
	{
		public App()
		{
			// Layout direction is fixed to left-to-right, so pages are not mirrored when the
			// device uses a right-to-left language.
			FlowDirection = FlowDirection.LeftToRight;
		}
	}
}
