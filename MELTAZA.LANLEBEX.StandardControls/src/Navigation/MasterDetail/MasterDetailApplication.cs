using System.Collections.Generic;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.StandardControls.ViewCells;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail
{
    /// <summary>
    /// An application whose main page is the menu (master) beside a navigation stack (detail).
    /// </summary>
    public class MasterDetailApplication : Application
    {
        public IEnumerable<MasterPageSelectionLineView> SelectionLines =>
            ((MainPage as FlyoutPage)?.Flyout as MasterPage)?.SelectionLines;

        /// <summary>
        /// Builds the menu from the navigation sections, makes it the main page and opens the start-up page.
        /// </summary>
        protected Task InitializeMasterDetailNavigation(MasterDetailNavigation navigation, IOBNavigationService navigationService)
        {
            var masterDetailPage = new MasterDetailPage { Detail = new NavigationPage() };
            masterDetailPage.Master = new MasterPage(navigation, async pageKey =>
            {
                if (navigation.HideMenuAfterItemSelection && ((IFlyoutPageController)masterDetailPage).CanChangeIsPresented)
                {
                    masterDetailPage.IsPresented = false;
                }

                await navigationService.NavigateTo(pageKey);
            });

            MainPage = masterDetailPage;
            return navigationService.NavigateTo(navigation.StartupPageKey);
        }
    }
}
