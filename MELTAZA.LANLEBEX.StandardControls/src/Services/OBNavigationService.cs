using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.StandardControls.Navigation;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Services
{
    /// <summary>
    /// Navigates the detail stack of the master/detail main page. Pages are created by key from
    /// Pages; a parameter goes to the page's constructor. Root pages replace the detail stack,
    /// modal pages go on top of everything. The work is done on the UI thread, so callers may
    /// navigate from any thread.
    /// </summary>
    public class OBNavigationService : IOBNavigationService
    {
        public Dictionary<string, Type> Pages { get; set; } = new Dictionary<string, Type>();

        private static INavigation ModalNavigation => Application.Current.MainPage.Navigation;

        private static INavigation DetailNavigation =>
            ((Application.Current.MainPage as FlyoutPage)?.Detail ?? Application.Current.MainPage).Navigation;

        public Task NavigateTo(string pageKey)
        {
            return NavigateTo(pageKey, null);
        }

        public virtual Task NavigateTo(string pageKey, object parameter)
        {
            var pageType = Pages[pageKey];

            return Device.InvokeOnMainThreadAsync(async () =>
            {
                var page = (Page)(parameter == null
                    ? Activator.CreateInstance(pageType)
                    : Activator.CreateInstance(pageType, parameter));
                var basicPage = page as BasicPage;
                var navigation = DetailNavigation;

                if (page is IModalPage || basicPage?.TransitionType == TransitionType.ModalPush)
                {
                    await ModalNavigation.PushModalAsync(page);
                }
                else if (basicPage?.IsRoot == true || navigation.NavigationStack.Count == 0)
                {
                    await ReplaceStack(navigation, page);
                }
                else if (basicPage?.TransitionType == TransitionType.SwitchToRoot)
                {
                    await navigation.PopToRootAsync(false);
                    await navigation.PushAsync(page);
                }
                else
                {
                    await navigation.PushAsync(page);
                }
            });
        }

        /// <summary>
        /// Closes the top modal page if there is one (open dialogs stay open), else pops the detail stack.
        /// </summary>
        public virtual Task GoBack()
        {
            return Device.InvokeOnMainThreadAsync(async () =>
            {
                var modalPage = ModalNavigation.ModalStack.LastOrDefault(page => !(page is DialogPage));
                if (modalPage != null)
                {
                    await ModalPages.Remove(ModalNavigation, modalPage);
                }
                else if (DetailNavigation.NavigationStack.Count > 1)
                {
                    await DetailNavigation.PopAsync();
                }
            });
        }

        private static async Task ReplaceStack(INavigation navigation, Page page)
        {
            if (navigation.NavigationStack.Count == 0)
            {
                await navigation.PushAsync(page, false);
                return;
            }

            navigation.InsertPageBefore(page, navigation.NavigationStack[0]);
            await navigation.PopToRootAsync(false);
        }
    }
}
