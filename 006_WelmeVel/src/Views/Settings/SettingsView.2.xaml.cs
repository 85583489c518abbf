using Syncfusion.SfRangeSlider.XForms;
using WelmeVel.ViewModels.Settings;
using MELTAZA.LANLEBEX.StandardControls.Extensions;
using Syncfusion.ListView.XForms;
using Syncfusion.XForms.Buttons;
using Syncfusion.XForms.PopupLayout;
using Xamarin.Forms;
using Vienna.Core.Domain.Resource.Policy;
using Vienna.Core.Domain.Resource.Account;
using Vienna.Core.Domain.Resource.Useraccount;
using GalaSoft.MvvmLight.Command;
using WelmeVel.ViewModel;
using MELTAZA.LANLEBEX.StandardControls.Layout;

namespace WelmeVel.Views.Settings
{
	public partial class SettingsView : BasicView
	{
	}
}
