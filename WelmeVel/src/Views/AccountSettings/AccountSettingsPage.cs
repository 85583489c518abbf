/*
 * A page for account management that takes a translated title and shows an AccountSettingsPageView
 * through the inherited MainContentView property.
 */
using Xamarin.Forms;
using WelmeVel.Extensions;
using WelmeVel.Views.Settings;
using System.Net.Http;
using GalaSoft.MvvmLight.Messaging;

namespace WelmeVel.Views.AccountSettings
{
	public class AccountSettingsPage : BasicStatusPage
	{
		public AccountSettingsPage ()
		{
			this.Title = AppTranslate.Translate("nav_account_management");
			this.MainContentView = new AccountSettingsPageView ();
		}
	}
}
