/*
 * Builds the XAML-compiled login page and, when its completion handler runs, moves keyboard focus
 * to the PIN-or-password entry.
 */
using System;
using WelmeVel.Core.Services;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.Login
{
	[XamlCompilation(XamlCompilationOptions.Compile)]
	public partial class LoginView : BasicView
	{
		public LoginView()
		{
			InitializeComponent();
		}


		void UserLoginEntry_OnCompleted(object sender, EventArgs e)
		{
			this.controlUnlockPinOrPasswordEntry.Focus();
		}
	}
}
