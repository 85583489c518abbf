/*
 * Base view model that shows itself as a loading dialog through the dialog service, with the
 * dialog's outcome held in LoadingDialogResult and raised through Set. Each show clears the result
 * first, so an earlier Cancel does not carry over, and CloseLoadingDialog sets it to Cancel.
 */
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;

namespace WelmeVel.Core.ViewModels
{
    public class WebApiViewModelBase : BaseViewModel
    {
        readonly IOBDialogService dialogService;
        DialogResult? loadingDialogResult;

        public WebApiViewModelBase(IOBDialogService dialogService, ITrace trace) : base(dialogService, trace)
        {
            this.dialogService = dialogService;
        }

        public DialogResult? LoadingDialogResult
        {
            get => loadingDialogResult;
            set
            {
                Set(ref loadingDialogResult, value, false, nameof(LoadingDialogResult));
            }
        }

        public void CloseLoadingDialog()
        {
            LoadingDialogResult = DialogResult.Cancel;
        }

        public async Task ShowLoadingDialogAsync()
        {
            LoadingDialogResult = null;
            // Shows this view model itself as the dialog's view model, with an empty message.
            await dialogService.ShowCustomDialogWithViewModel("SimpleLoadingDialog", this, "", string.Empty);
        }

        public async Task ShowLoadingDialogAsync(string message)
        {
            LoadingDialogResult = null;
            // Same as the parameterless overload, but passes the given message to the dialog.
            await dialogService.ShowCustomDialogWithViewModel("SimpleLoadingDialog", this, message, string.Empty);
        }
    }
}
