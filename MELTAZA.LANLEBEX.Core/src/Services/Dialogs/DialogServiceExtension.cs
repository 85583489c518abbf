using System.Collections.Generic;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Core.Services.Dialogs
{
    public static class DialogServiceExtension
    {
        public static Task<DialogResult> ShowInfoDialog(this IOBDialogService dialogService, string title, string body, string action,
            bool showBodyLabel, bool defaultActionStyle, double dialogOpacity)
        {
            return dialogService.ShowInfoDialog(title, body, action, showBodyLabel, defaultActionStyle, dialogOpacity);
        }

        public static Task<DialogResult> ShowConfirmDialog(this IOBDialogService dialogService, string title, List<string> bodyLines,
            string action, string cancelAction, bool shouldEnableCancelButton)
        {
            return dialogService.ShowConfirmDialog(title, bodyLines, action, cancelAction, shouldEnableCancelButton);
        }

        public static Task<DialogResult> ShowInfoIconDialog(this IOBDialogService dialogService, string title, string body, string action)
        {
            return dialogService.ShowInfoIconDialog(title, body, action);
        }
    }
}
