using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Core.Services.Dialogs
{
    /// <summary>
    /// Shows dialogs and returns the answer once the dialog has closed.
    /// </summary>
    public interface IOBDialogService
    {
        Task<DialogResult> ShowInfoDialog(string title, string body, string action,
            bool showBodyLabel = true, bool defaultActionStyle = true, double dialogOpacity = 0.8);

        Task<DialogResult> ShowConfirmDialog(string title, List<string> bodyLines, string action, string cancelAction,
            bool shouldEnableCancelButton = true);

        Task<DialogResult> ShowInfoIconDialog(string title, string body, string action,
            bool showBodyLabel = true, bool defaultActionStyle = true);

        Task<DialogResult> ShowImageInfoDialog(string title, string body, string action, string cancelAction, string imageResource);

        Task<DialogResult> ShowCustomDialog(string dialogKey);

        Task<DialogResult> ShowCustomDialogWithViewModel(string dialogKey, object viewModel, params object[] dialogConstructorArgs);
    }
}
