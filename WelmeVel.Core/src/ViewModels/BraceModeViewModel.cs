using System.Windows.Input;
using BrivaNex.Enumerations;
using GalaSoft.MvvmLight.Command;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;
using WelmeVel.Core.Services.Interfaces;

namespace WelmeVel.Core.ViewModels
{
    /// <summary>
    /// Chooses which hand the cuff drives: "0" a bebionic hand, "1" a myobock hand.
    /// </summary>
    public class BraceModeViewModel : BaseViewModel
    {
        private readonly IAppStateService appStateService;
        private readonly IMyonicDeviceService deviceService;
        private readonly IUserManagementService userManagementService;
        private ICommand toggleModeCommand;

        public BraceModeViewModel(IAppStateService appStateService, IMyonicDeviceService deviceService,
            IUserManagementService userManagementService, IOBDialogService dialogService, ITrace trace)
            : base(dialogService, trace)
        {
            this.appStateService = appStateService;
            this.deviceService = deviceService;
            this.userManagementService = userManagementService;
        }

        public bool IsRightHand => deviceService.Driver?.Prosthesis?.AmputationSide == AmputationSide.Right;

        public bool IsBebionicMode => appStateService.IsBebionicMode;

        public bool IsMyobockMode => !appStateService.IsBebionicMode;

        public bool IsOTMode => userManagementService.IsOtMode;

        public ICommand ToggleModeCommand => toggleModeCommand ??= new RelayCommand<string>(mode =>
        {
            appStateService.IsBebionicMode = mode == "0";
            RaisePropertyChanged(nameof(IsBebionicMode));
            RaisePropertyChanged(nameof(IsMyobockMode));
        });

        public override void OnResume()
        {
            base.OnResume();
            RaisePropertyChanged(nameof(IsRightHand));
            RaisePropertyChanged(nameof(IsOTMode));
        }
    }
}
