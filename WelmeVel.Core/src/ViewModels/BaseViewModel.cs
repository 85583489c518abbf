using AsyncAwaitBestPractices.MVVM;
using GalaSoft.MvvmLight;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using Xamarin.Forms;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Base of the page view models: lifecycle hooks called by the pages, and the loading dialog.
    /// </summary>
    public class BaseViewModel : ViewModelBase
    {
        protected readonly ITrace trace;
        readonly IOBDialogService dialogService;
        DialogResult? loadingDialogResult;

        public BaseViewModel(IOBDialogService dialogService, ITrace trace)
        {
            this.dialogService = dialogService;
            this.trace = trace;
        }

        /// <summary>
        /// The loading dialog is shown with this view model as its context; Cancel closes it.
        /// </summary>
        public DialogResult? LoadingDialogResult
        {
            get => loadingDialogResult;
            set => Set(ref loadingDialogResult, value, false, nameof(LoadingDialogResult));
        }

        public virtual void OnResume()
        {
        }

        public virtual void OnSuspend()
        {
        }

        /// <summary>
        /// True consumes the back press; by default the page handles it.
        /// </summary>
        public virtual bool OnBackButtonPressed()
        {
            return false;
        }

        /// <summary>
        /// Called when the page's view is torn down; view models holding view-bound command state override it.
        /// </summary>
        public virtual void CleanUpCommands()
        {
        }

        protected void ShowLoader(string text = null, string hint = null)
        {
            LoadingDialogResult = null;
            dialogService.ShowCustomDialogWithViewModel("SimpleLoadingDialog", this, text ?? string.Empty, hint ?? string.Empty);
        }

        protected void ShowLoader(string text, string hint, Color background)
        {
            LoadingDialogResult = null;
            dialogService.ShowCustomDialogWithViewModel("SimpleLoadingDialog", this, text, hint, background);
        }

        protected void HideLoader()
        {
            LoadingDialogResult = DialogResult.Cancel;
        }

        protected void RaiseCanExecuteChangedOnUiThread(AsyncCommand command)
        {
            Device.BeginInvokeOnMainThread(command.RaiseCanExecuteChanged);
        }
    }
}
