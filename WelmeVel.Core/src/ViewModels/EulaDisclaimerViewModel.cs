/*
 * Holds no state or commands of its own; it only passes the dialog service and trace to
 * BaseViewModel.
 */
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;

namespace WelmeVel.Core.ViewModels
{
    public class EulaDisclaimerViewModel : BaseViewModel
    {
        public EulaDisclaimerViewModel(
            IOBDialogService dialogService, ITrace trace)
            : base(dialogService, trace)
        {
        }
    }
}
