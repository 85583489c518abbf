/*
 * Sign-up screen: takes its view model from the app-wide locator, sets navigation options and
 * hosts a SignUpPageView as the main content, then forwards appearing and disappearing to the view
 * model after the base page has handled them.
 */
using WelmeVel.Core.ViewModels;


using Xamarin.Forms;
using Xamarin.Forms.Xaml;

using ObteZa.Core;

namespace WelmeVel.Views.SignUp
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class SignUpPage : BasicStatusPage
    {
        private readonly SignUpViewModel signUpViewModel;

        public SignUpPage()
        {
            signUpViewModel = App.ViewModelLocator.SignUpViewModel;
            // The page is a navigation root only when the view model reports no earlier login.
            IsRoot = !App.ViewModelLocator.SignUpViewModel.WasPreviouslyLoggedIn;
            TransitionType = MELTAZA.LANLEBEX.StandardControls.Navigation.TransitionType.SwitchToRoot;
            HideNavigationBar = true;
            MainContentView = new SignUpPageView();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            signUpViewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();

            signUpViewModel.OnDisappearing();
        }
    }
}
