using System.Collections.Generic;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace WelmeVel.Core.Helper
{
    /// <summary>
    /// The standard dialogs, called with the dialog service as first argument.
    /// </summary>
    public static class DialogServiceExtension
    {
        public static Task<DialogResult> ShowInfoDialog(IOBDialogService dialogService, string title, string body, string action,
            bool showBodyLabel, bool defaultActionStyle, double dialogOpacity)
        {
            return dialogService.ShowInfoDialog(title, body, action, showBodyLabel, defaultActionStyle, dialogOpacity);
        }

        public static Task<DialogResult> ShowConfirmDialog(IOBDialogService dialogService, string title, List<string> bodyLines,
            string action, string cancelAction, bool shouldEnableCancelButton)
        {
            return dialogService.ShowConfirmDialog(title, bodyLines, action, cancelAction, shouldEnableCancelButton);
        }

        public static Task<DialogResult> ShowInfoIconDialog(IOBDialogService dialogService, string title, string body, string action)
        {
            return dialogService.ShowInfoIconDialog(title, body, action);
        }
    }
}
