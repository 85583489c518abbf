/*
 * Hosts a ReconnectionView as a modal page with no navigation bar, and resumes or suspends the
 * view's ReconnectionViewModel as the page appears or disappears.
 */
using WelmeVel.Core.ViewModels;
using Xamarin.Forms.Xaml;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;

namespace WelmeVel.Views.Devices.ReconnectionView
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class ReconnectionPage : BasicPage, IModalPage
    {
        public ReconnectionPage()
        {
            this.Title = "Reconnection";
            this.MainContentView = new ReconnectionView();
            this.HideNavigationBar = true;
        }

        protected override bool OnBackButtonPressed()
        {
            // Returning true marks the back press as handled, so the back button cannot close this
            // page.
            return true;
        }

        protected override void OnAppearing()
        {
            // If the binding context is not a ReconnectionViewModel, the cast gives null and no
            // resume happens.
            base.OnAppearing();
            (MainContentView.BindingContext as ReconnectionViewModel)?.OnResume();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            (MainContentView.BindingContext as ReconnectionViewModel)?.OnSuspend();
        }
    }
}
