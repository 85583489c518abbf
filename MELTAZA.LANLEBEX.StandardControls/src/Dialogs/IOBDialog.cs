using MELTAZA.LANLEBEX.Core.Services.Dialogs;

namespace MELTAZA.LANLEBEX.StandardControls.Dialogs
{
    /// <summary>
    /// A dialog view; it reports its answer through DialogResultAvailable.
    /// </summary>
    public interface IOBDialog
    {
        event DialogResultEventHandler DialogResultAvailable;

        void OnDialogResultAvailable(DialogResult result);
    }
}
