/*
 * Forwards page lifecycle and back-button events to a BaseViewModel bound as BindingContext, and
 * disables menu sliding while shown.
 */
using MELTAZA.LANLEBEX.StandardControls.Navigation;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using WelmeVel.Core.ViewModels;

namespace WelmeVel.Views.Devices.DeviceBindingWizard
{
	public class DeviceBindingBasicPage : BasicPage
	{
		public DeviceBindingBasicPage()
		{
			TransitionType = TransitionType.SlideFromRight;
		}

		/// <summary>
		/// Null if BindingContext is unset or another type.
		/// </summary>
		private BaseViewModel BaseViewModel
		{
			get => BindingContext as BaseViewModel;
		}

		protected override void OnAppearing()
		{
			base.OnAppearing();

			BaseViewModel?.OnResume();
			DisableMenuSliding = true;
		}

		protected override bool OnBackButtonPressed()
		{
			// Without a view model, default back handling applies.
			if (BaseViewModel == null)
			{
				return base.OnBackButtonPressed();
			}

			return BaseViewModel.OnBackButtonPressed();
		}

		protected override void OnDisappearing()
		{
			base.OnDisappearing();

			BaseViewModel?.OnSuspend();
			// Pairs with OnAppearing so sliding is blocked only while visible.
			DisableMenuSliding = false;
		}
	}
}
