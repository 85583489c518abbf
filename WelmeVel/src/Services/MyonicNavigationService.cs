/*
 * Extends the base navigation service with app-specific routing on the current detail
 * NavigationPage of the running flyout app. Navigation to account management is redirected to the
 * login page when the auth service reports no session. A stack can be trimmed back to a named
 * page. The reconnection modal opens only from reconnection-aware pages and only when it is not
 * already shown.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using WelmeVel.Api.AuthService;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Core.ViewModels;
using WelmeVel.Views.Devices.ReconnectionView;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using MELTAZA.LANLEBEX.StandardControls.Services;
using Xamarin.Forms;

namespace WelmeVel.Services
{
    public class MyonicNavigationService : OBNavigationService, INavigationServiceExtension
    {
        private readonly IDispatcherService dispatcherService;
        private readonly IAuthService authService;

        public MyonicNavigationService(IDispatcherService dispatcherService, IAuthService authService)
        {
            this.dispatcherService = dispatcherService;
            this.authService = authService;
        }
     
        public async Task PopNavigationStackUntilPageKey(string pageKey)
        {
            var navigation = GetNavigation();

            var targetPage = Pages[pageKey];
            // Walks down from just below the top page, removing pages until one of the target's
            // registered type is reached, and keeps the top page for GoBack to pop. Example: with
            // stack Home, A, B, C and target Home, B and A are removed, leaving Home, C, and
            // GoBack lands on Home. With no match, every page below the top is removed.
            for (var i = navigation.NavigationStack.Count - 2; i >= 0; i--)
            {
                if (navigation.NavigationStack[i].GetType() == targetPage)
                {
                    break;
                }
                navigation.RemovePage(navigation.NavigationStack[i]);
            }
            await GoBack();
        }

        public override async Task NavigateTo(string pageKey, object parameter)
        {
            if (pageKey == "Account Management") 
            {
                var isLoggedIn = await authService.CheckIsLoggedIn();

                if(!isLoggedIn) 
                {
                    await base.NavigateTo("MyEvvodor Login", parameter);
                    return;
                }
            }
            await base.NavigateTo(pageKey, parameter);
        }

        public async Task GoToReconnectionModalPageAsync()
        {
            var navigation = GetNavigation();
            var currentPage = navigation?.NavigationStack.LastOrDefault();
            if (currentPage != null)
            {
                // When there is a current page, the modal opens only if that page's main content
                // is bound to a ReconnectionBaseViewModel; with no navigation these checks are
                // skipped.
                if (!(currentPage is BasicPage basicPage)
                    || !(basicPage.MainContentView.BindingContext is ReconnectionBaseViewModel))
                {
                    return;
                }
            }

            // Opening is skipped when a ReconnectionPage is already the first modal, so repeated
            // calls do not stack copies.
            if (navigation != null && navigation.ModalStack.Count > 0
                && navigation.ModalStack[0].GetType() == typeof(ReconnectionPage))
            {
                return;
            }

            await NavigateTo("ReconnectionPage");
        }

        private Page GetCurrentPage()
        {
            return (((Xamarin.Forms.Application.Current as MasterDetailApplication)
                ?.MainPage as FlyoutPage)?.Detail as NavigationPage)
                ?.CurrentPage;
        }

        private INavigation GetNavigation()
        {
            return GetCurrentPage()?.Navigation;
        }
    }
}
