using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.StandardControls.Dialogs;
using Xamarin.Forms;

namespace MELTAZA.LANLEBEX.StandardControls.Services
{
    /// <summary>
    /// Shows registered dialog views as modal pages. Each Show awaits the first result the dialog
    /// reports, closes the dialog and returns the result. The info, confirm and image dialogs use the
    /// dialogs the app registered as "infodialog" and "WarningDialog", built from a configuration.
    /// </summary>
    public class OBDialogService : IOBDialogService
    {
        private const string InfoDialogKey = "infodialog";
        private const string InfoIconDialogKey = "WarningDialog";

        private readonly Dictionary<string, Type> dialogs = new Dictionary<string, Type>();

        private static INavigation Navigation => Application.Current.MainPage.Navigation;

        public void RegisterDialog(string key, Type dialogViewType)
        {
            dialogs[key] = dialogViewType;
        }

        public Task<DialogResult> ShowInfoDialog(string title, string body, string action,
            bool showBodyLabel = true, bool defaultActionStyle = true, double dialogOpacity = 0.8)
        {
            return Show(InfoDialogKey, null, false, new InfoDialogConfiguration
            {
                Title = title,
                Body = body,
                Action = action,
                ShowBodyLabel = showBodyLabel,
                DefaultActionStyle = defaultActionStyle,
                DialogOpacity = dialogOpacity
            });
        }

        /// <summary>
        /// The body lines are shown one below the other. With shouldEnableCancelButton the back
        /// button answers Cancel.
        /// </summary>
        public Task<DialogResult> ShowConfirmDialog(string title, List<string> bodyLines, string action, string cancelAction,
            bool shouldEnableCancelButton = true)
        {
            return Show(InfoDialogKey, null, shouldEnableCancelButton, new ConfirmDialogConfiguration
            {
                Title = title,
                Body = bodyLines == null ? null : string.Join(Environment.NewLine, bodyLines),
                Action = action,
                CancelAction = cancelAction
            });
        }

        public Task<DialogResult> ShowInfoIconDialog(string title, string body, string action,
            bool showBodyLabel = true, bool defaultActionStyle = true)
        {
            return Show(InfoIconDialogKey, null, false, new InfoDialogConfiguration
            {
                Title = title,
                Body = body,
                Action = action,
                ShowBodyLabel = showBodyLabel,
                DefaultActionStyle = defaultActionStyle
            });
        }

        public Task<DialogResult> ShowImageInfoDialog(string title, string body, string action, string cancelAction, string imageResource)
        {
            return Show(InfoDialogKey, null, cancelAction != null, new InfoWithImageConfiguration
            {
                Title = title,
                Body = body,
                Action = action,
                CancelAction = cancelAction,
                ImageResource = imageResource
            });
        }

        public Task<DialogResult> ShowCustomDialog(string dialogKey)
        {
            return Show(dialogKey, null, false);
        }

        /// <summary>
        /// The view model becomes the dialog's binding context; further arguments go to its constructor.
        /// </summary>
        public Task<DialogResult> ShowCustomDialogWithViewModel(string dialogKey, object viewModel, params object[] dialogConstructorArgs)
        {
            return Show(dialogKey, viewModel, false, dialogConstructorArgs);
        }

        private Task<DialogResult> Show(string dialogKey, object viewModel, bool cancelOnBack, params object[] constructorArgs)
        {
            var dialogType = dialogs[dialogKey];

            return Device.InvokeOnMainThreadAsync(async () =>
            {
                var view = (View)Activator.CreateInstance(dialogType, constructorArgs);
                var dialog = (IOBDialog)view;
                var answered = new TaskCompletionSource<DialogResult>();
                DialogResultEventHandler onResult = result => answered.TrySetResult(result);
                dialog.DialogResultAvailable += onResult;

                // Set after subscribing: a result the view model already holds is an answer too.
                if (viewModel != null)
                {
                    view.BindingContext = viewModel;
                }

                var page = new DialogPage(view, dialog, cancelOnBack);
                DialogResult dialogResult;
                try
                {
                    await Navigation.PushModalAsync(page, false);
                    dialogResult = await answered.Task;
                }
                finally
                {
                    dialog.DialogResultAvailable -= onResult;
                }

                await Device.InvokeOnMainThreadAsync(() => ModalPages.Remove(Navigation, page));
                return dialogResult;
            });
        }
    }

    /// <summary>
    /// The modal page that holds an open dialog. It is drawn over the page underneath, which stays
    /// on screen (no disappearing, and no appearing when the dialog closes), as the phone's dialogs
    /// are. The back button does not close it; where the dialog may be cancelled, it answers Cancel.
    /// </summary>
    internal class DialogPage : ContentPage
    {
        private readonly IOBDialog dialog;
        private readonly bool cancelOnBack;

        public DialogPage(View dialogView, IOBDialog dialog, bool cancelOnBack)
        {
            this.dialog = dialog;
            this.cancelOnBack = cancelOnBack;
            BackgroundColor = Color.Transparent;
            NavigationPage.SetHasNavigationBar(this, false);
            Content = dialogView;
        }

        protected override bool OnBackButtonPressed()
        {
            if (cancelOnBack)
            {
                dialog.OnDialogResultAvailable(DialogResult.Cancel);
            }

            return true;
        }
    }

    internal static class ModalPages
    {
        /// <summary>
        /// Takes a page out of the modal stack; the pages above it stay open.
        /// </summary>
        public static async Task Remove(INavigation navigation, Page page)
        {
            if (!navigation.ModalStack.Contains(page))
            {
                return;
            }

            var above = new Stack<Page>();
            while (navigation.ModalStack.Last() != page)
            {
                above.Push(await navigation.PopModalAsync(false));
            }

            await navigation.PopModalAsync();
            while (above.Count > 0)
            {
                await navigation.PushModalAsync(above.Pop(), false);
            }
        }
    }
}
