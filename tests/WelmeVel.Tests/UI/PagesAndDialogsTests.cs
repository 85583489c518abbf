using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using GalaSoft.MvvmLight.Ioc;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Services;
using Vienna.Core.Services;
using WelmeVel.Core.Services.Interfaces;
using WelmeVel.Core.ViewModels;
using WelmeVel.Tests.WelmeVelCore;
using Xamarin.Forms;
using Xunit;

namespace WelmeVel.Tests.UI
{
    /// <summary>
    /// The app started as Android starts it, with the simulated prosthesis paired: every page of its
    /// navigation table and every registered dialog is built with its view model and shows only
    /// translated texts.
    /// </summary>
    [Collection("Android")]
    public class PagesAndDialogsTests
    {
        private static readonly Regex UntranslatedKey = new Regex(@"^\[\w[\w ]*\]$");

        [Fact]
        public async Task EveryPageAndDialogIsBuiltWithItsViewModelAndShowsTranslatedTexts()
        {
            using var app = await CoreApp.StartAsync();
            await app.ConnectProsthesisAsync();

            var translation = SimpleIoc.Default.GetInstance<ITranslationService>();
            var device = SimpleIoc.Default.GetInstance<IMyonicDeviceService>().SelectedDevice;
            var pages = ((OBNavigationService)SimpleIoc.Default.GetInstance<IOBNavigationService>()).Pages;
            Assert.Equal(32, pages.Count);
            foreach (var entry in pages)
            {
                var texts = await OnUi(() =>
                {
                    // As the navigation service does; the device wizard's PIN page takes its device.
                    var page = (Page)(entry.Value.GetConstructor(Type.EmptyTypes) != null
                        ? Activator.CreateInstance(entry.Value)
                        : Activator.CreateInstance(entry.Value, device));
                    return Texts(page).Prepend(page.Title).ToList();
                });
                AssertTranslated(entry.Key, texts);
            }

            var dialogs = new Dictionary<string, (object viewModel, object[] arguments)>
            {
                ["loginDialog"] = (null, new object[0]),
                ["countDownTimerDialog"] = (SimpleIoc.Default.GetInstance<CountdownTimerDialogViewModel>(), new object[0]),
                ["infodialog"] = (null, new object[] { new InfoDialogConfiguration { Title = translation.Translate("lbl_error"), Body = translation.Translate("msg_internal_error"), Action = translation.Translate("bt_okay"), ShowBodyLabel = true } }),
                ["WarningDialog"] = (null, new object[] { new InfoDialogConfiguration { Title = translation.Translate("title_error_minor"), Body = translation.Translate("msg_no_internet"), Action = translation.Translate("bt_okay") } }),
                ["GenericConsentDialog"] = (new ConsentLayoutViewModel(SimpleIoc.Default.GetInstance<ISystemService>()) { PageTitle = translation.Translate("dialog_tou_update_title") }, new object[0]),
                ["GenericInfoDialog"] = (new GenericInfoDialogViewModel { PageTitle = translation.Translate("revoke_consent_title"), TextBlocks = new List<string> { translation.Translate("dialog_tou_update_hint") }, OkButtonText = translation.Translate("btn_keepaccount"), CancelButtonText = translation.Translate("bt_logout") }, new object[0]),
                ["OrganisationInvitationConsenDialog"] = (new OrganisationConsentLayoutViewModel(SimpleIoc.Default.GetInstance<ISystemService>()) { PageTitle = translation.Translate("lbl_my_invites") }, new object[0]),
                ["MyEvvodorReminderDialog"] = (null, new object[0]),
                ["MyEvvodorReminderOTDialog"] = (null, new object[0]),
                ["NewFeaturesDialog"] = (null, new object[] { "<p>New</p>" }),
                ["SimpleLoadingDialog"] = (null, new object[] { translation.Translate("lbl_spinner_text"), translation.Translate("connecting_dialog_detail") }),
                ["PauseTimeDialog"] = (SimpleIoc.Default.GetInstance<PauseTimeDialogViewModel>(), new object[0]),
            };
            var dialogService = SimpleIoc.Default.GetInstance<IOBDialogService>();
            foreach (var dialog in dialogs)
            {
                var answer = dialogService.ShowCustomDialogWithViewModel(dialog.Key, dialog.Value.viewModel, dialog.Value.arguments);
                var (view, texts) = await OnUi(() =>
                {
                    var content = ((ContentPage)Xamarin.Forms.Application.Current.MainPage.Navigation.ModalStack.Last()).Content;
                    return (content, Texts(content).ToList());
                });
                AssertTranslated(dialog.Key, texts);
                await OnUi(() => ((IOBDialog)view).OnDialogResultAvailable(DialogResult.Cancel));
                Assert.Equal(DialogResult.Cancel, await answer.WaitAsync(TimeSpan.FromSeconds(10)));
            }
        }

        private static void AssertTranslated(string name, List<string> texts)
        {
            Assert.True(texts.Any(t => !string.IsNullOrWhiteSpace(t)), name + " shows no text");
            var untranslated = texts.Where(t => t != null && UntranslatedKey.IsMatch(t.Trim())).ToList();
            Assert.True(untranslated.Count == 0, name + " shows " + string.Join(", ", untranslated));
        }

        /// <summary>The texts of labels, buttons and entry placeholders below an element.</summary>
        private static IEnumerable<string> Texts(Element element)
        {
            switch (element)
            {
                case Label label:
                    yield return label.FormattedText != null ? string.Concat(label.FormattedText.Spans.Select(s => s.Text)) : label.Text;
                    break;
                case Button button:
                    yield return button.Text;
                    break;
                case Entry entry:
                    yield return entry.Placeholder;
                    break;
            }

            var children = ((IElementController)element).LogicalChildren.AsEnumerable();
            if (element is ListView list)
            {
                children = children.Concat(new[] { ((IListViewController)list).HeaderElement, ((IListViewController)list).FooterElement }.OfType<Element>());
            }

            foreach (var child in children)
            foreach (var text in Texts(child))
                yield return text;
        }

        private static Task<T> OnUi<T>(Func<T> func) => Xamarin.Forms.Device.InvokeOnMainThreadAsync(func);

        private static Task OnUi(Action action) => Xamarin.Forms.Device.InvokeOnMainThreadAsync(action);
    }
}
