using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.StandardControls.Navigation;
using MELTAZA.LANLEBEX.StandardControls.Navigation.MasterDetail;
using MELTAZA.LANLEBEX.StandardControls.Services;
using Xamarin.Forms;
using Xunit;

namespace WelmeVel.Tests.Controls
{
    [Collection("Android")]
    public class NavigationTests
    {
        private class App : MasterDetailApplication
        {
            public Task Start(MasterDetailNavigation navigation, IOBNavigationService navigationService) =>
                InitializeMasterDetailNavigation(navigation, navigationService);
        }

        private class HomePage : BasicPage
        {
            public HomePage() { IsRoot = true; }
        }

        private class OtherRootPage : BasicPage
        {
            public OtherRootPage() { IsRoot = true; }
        }

        private class DetailPage : BasicPage
        {
            public DetailPage() { }
            public DetailPage(object parameter) { Parameter = parameter; }
            public object Parameter { get; }
        }

        private class ReconnectPage : BasicPage, IModalPage
        {
        }

        private class ConsentPage : BasicPage
        {
            public ConsentPage() { TransitionType = TransitionType.ModalPush; }
        }

        private class ListeningViewModel : IPageLifeCycleListener
        {
            public List<string> Calls { get; } = new List<string>();
            public void OnAppearing() => Calls.Add("appearing");
            public void OnDisappearing() => Calls.Add("disappearing");
        }

        private static async Task<(App, OBNavigationService, MasterDetailPage)> Start(string startupPageKey)
        {
            FormsUi.Init();
            var app = await FormsUi.Run(() => new App());
            var navigationService = new OBNavigationService
            {
                Pages = new Dictionary<string, Type>
                {
                    { "Home", typeof(HomePage) },
                    { "Other Root", typeof(OtherRootPage) },
                    { "Detail", typeof(DetailPage) },
                    { "Reconnect", typeof(ReconnectPage) },
                    { "Consent", typeof(ConsentPage) },
                }
            };

            var device = new NavigationSection("device");
            device.AddPage("Home", "Home");
            device.AddPage("Other Root", "Other");
            var clinician = new NavigationSection("clinician", "CLINICIAN_SECTION");
            clinician.AddPage("Detail", "Detail");
            var navigation = new MasterDetailNavigation { HideMenuAfterItemSelection = true, StartupPageKey = startupPageKey };
            navigation.NavigationSections.Add(device);
            navigation.NavigationSections.Add(clinician);

            await FormsUi.Run(() => app.Start(navigation, navigationService));
            return (app, navigationService, (MasterDetailPage)app.MainPage);
        }

        private static IReadOnlyList<Page> Stack(MasterDetailPage main) => ((NavigationPage)main.Detail).Navigation.NavigationStack;

        [Fact]
        public async Task PagesArePushedReplacedAsRootShownModallyAndClosedWithGoBack()
        {
            var (app, navigationService, main) = await Start("Home");
            Assert.IsType<HomePage>(Assert.Single(Stack(main)));

            await navigationService.NavigateTo("Detail", 42);
            Assert.Equal(42, Assert.IsType<DetailPage>(Stack(main).Last()).Parameter);
            Assert.Equal(2, Stack(main).Count);

            await navigationService.GoBack();
            Assert.IsType<HomePage>(Assert.Single(Stack(main)));

            await navigationService.NavigateTo("Detail");
            await navigationService.NavigateTo("Reconnect");
            // The app looks for its modal page through the current detail page.
            Assert.IsType<ReconnectPage>(Assert.Single(((NavigationPage)main.Detail).CurrentPage.Navigation.ModalStack));

            // A root page replaces the detail stack underneath the open modal page.
            await navigationService.NavigateTo("Other Root");
            Assert.IsType<OtherRootPage>(Assert.Single(Stack(main)));
            Assert.Single(main.Navigation.ModalStack);

            // Back closes the modal page first, then pops the detail stack.
            await navigationService.GoBack();
            Assert.Empty(main.Navigation.ModalStack);
            Assert.Single(Stack(main));

            await navigationService.NavigateTo("Consent");
            Assert.IsType<ConsentPage>(Assert.Single(main.Navigation.ModalStack));
            await Assert.ThrowsAsync<KeyNotFoundException>(() => navigationService.NavigateTo("Unknown"));
        }

        [Fact]
        public async Task ChoosingAMenuLineNavigatesToItsPageAndHidesTheMenu()
        {
            var (app, navigationService, main) = await Start("Detail");
            var menu = Assert.IsType<MasterPage>(main.Master);
            Assert.Equal(new[] { "Home", "Other Root", "Detail" }, app.SelectionLines.Select(line => line.PageKey));

            await FormsUi.Run(() =>
            {
                main.IsPresented = true;
                app.SelectionLines.Single(line => line.PageKey == "Other Root").Button.SendClicked();
            });
            await FormsUi.Run(() => { });

            Assert.False(main.IsPresented);
            Assert.IsType<OtherRootPage>(Assert.Single(Stack(main)));

            await FormsUi.Run(() => menu.MasterPageSectionIsVisible("CLINICIAN_SECTION", false));
            Assert.False(menu.SectionElementList["CLINICIAN_SECTION"].Single().IsVisible);
            Assert.Equal(new[] { "device", "clinician" }, menu.SectionLabels.Select(label => label.Text));
        }

        [Fact]
        public async Task APageTellsTheViewModelOfItsContentWhenItAppearsAndDisappears()
        {
            FormsUi.Init();
            var viewModel = new ListeningViewModel();

            await FormsUi.Run(() =>
            {
                var page = new BasicPage { MainContentView = new ContentView { BindingContext = viewModel } };
                page.SendAppearing();
                page.SendDisappearing();
            });

            Assert.Equal(new[] { "appearing", "disappearing" }, viewModel.Calls);
        }
    }
}
