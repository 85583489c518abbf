/*
 * Builds a root page with a translated title and a hidden back button, shows an
 * AccountManagementPageView as its content, and forwards appear and disappear events to a view
 * model from App.ViewModelLocator.
 */
using WelmeVel.Controls;
using WelmeVel.Core.Extensions;
using WelmeVel.Core.ViewModels;
using WelmeVel.Extensions;
using System.Net.Http;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace WelmeVel.Views.AccountManagement
{
    [XamlCompilation(XamlCompilationOptions.Compile)]
    public class AccountManagementPage : BasicStatusPage
    {
        readonly AccountManagementViewModel accountManagementViewModel;

        public AccountManagementPage()
        {
            Title = AppTranslate.Translate("nav_account_management");
            // Stored in a field so both lifecycle overrides below call the same instance.
            accountManagementViewModel = App.ViewModelLocator.AccountManagementViewModel;

            IsRoot = true;
            NavigationBar.HideBackButton = true;

            MainContentView = new AccountManagementPageView();
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();
            // Base handling runs before the view model is notified, in both overrides.
            accountManagementViewModel.OnAppearing();
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
            accountManagementViewModel.OnDisappearing();
        }
    }
}
