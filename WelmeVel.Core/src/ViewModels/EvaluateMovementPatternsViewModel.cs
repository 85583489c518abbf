using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Registered in the locator; no page shows it.
    /// </summary>
    public class EvaluateMovementPatternsViewModel : BaseViewModel
    {
        public EvaluateMovementPatternsViewModel(IOBDialogService dialogService, ITrace trace)
            : base(dialogService, trace)
        {
        }
    }
}
