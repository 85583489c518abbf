using Xamarin.Forms;
using WelmeVel.Validation.Controls;
using WelmeVel.Extensions;
using WelmeVel.Views.Settings;
using Core.Interface;
using WelmeVel.ViewModels.Base;
using WelmeVel.ViewModels.AccountSettings;
using Core.Crashes;
using Vienna.Core.VR;
using System.Net.Http;
using Vienna.Core.Errors;
using StandardControls.Constants;
using GalaSoft.MvvmLight.Messaging;
using Core.Navigation;
using Core.Enums;
using WelmeVel.Helpers;

namespace WelmeVel.Views.AccountSettings
{
	/// <summary>
	/// Page shell only: the status frame comes from BasicStatusPage, and the account settings
	/// content is supplied as its main content view.
	/// </summary>
	public class AccountSettingsPage : BasicStatusPage
	{
		public AccountSettingsPage ()
		{
			// The title is looked up by translation key, so the text follows the app's current
			// language.
			this.Title = "nav_account_management".Translate ();
			this.MainContentView = new AccountSettingsPageView ();
		}
	}
}
