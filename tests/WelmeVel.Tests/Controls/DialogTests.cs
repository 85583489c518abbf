using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Services;
using Xamarin.Forms;
using Xunit;

namespace WelmeVel.Tests.Controls
{
    [Collection("Android")]
    public class DialogTests
    {
        /// <summary>
        /// Shaped like the app's dialogs: a content view that reports its answer when a button is clicked.
        /// </summary>
        private class AnswerDialog : ContentView, IOBDialog
        {
            public AnswerDialog() : this(null) { }

            public AnswerDialog(ConfirmDialogConfiguration configuration)
            {
                Configuration = configuration;
                Content = new Button();
            }

            public ConfirmDialogConfiguration Configuration { get; }

            public event DialogResultEventHandler DialogResultAvailable;

            public void OnDialogResultAvailable(DialogResult result) => DialogResultAvailable?.Invoke(result);
        }

        private static async Task<OBDialogService> Start()
        {
            FormsUi.Init();
            await FormsUi.Run(() => new Application { MainPage = new NavigationPage(new ContentPage()) });
            var dialogService = new OBDialogService();
            dialogService.RegisterDialog("consent", typeof(AnswerDialog));
            dialogService.RegisterDialog("infodialog", typeof(AnswerDialog));
            return dialogService;
        }

        private static IReadOnlyList<Page> Modals => Application.Current.MainPage.Navigation.ModalStack;

        private static AnswerDialog OpenDialog(int index) => (AnswerDialog)((ContentPage)Modals[index]).Content;

        [Fact]
        public async Task ADialogsAnswerIsAwaitedAndTheDialogClosed()
        {
            var dialogService = await Start();
            var viewModel = new object();

            var consent = dialogService.ShowCustomDialogWithViewModel("consent", viewModel);
            var confirm = dialogService.ShowConfirmDialog("Delete?", new List<string> { "line 1", "line 2" }, "Yes", "No");
            await FormsUi.Run(() => { });
            Assert.Equal(2, Modals.Count);
            Assert.Same(viewModel, OpenDialog(0).BindingContext);
            Assert.Equal("line 1\nline 2", OpenDialog(1).Configuration.Body.Replace("\r", ""));

            // The lower dialog answers first: it closes, the upper one stays open.
            await FormsUi.Run(() => OpenDialog(0).OnDialogResultAvailable(DialogResult.Success));
            Assert.Equal(DialogResult.Confirmed, await consent);
            Assert.Single(Modals);
            Assert.False(confirm.IsCompleted);

            // The back button cancels a confirm dialog.
            Assert.True(await FormsUi.Run(() => Modals[0].SendBackButtonPressed()));
            Assert.Equal(DialogResult.Cancel, await confirm);
            Assert.Empty(Modals);
        }
    }
}
