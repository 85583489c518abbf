/*
 * Backs the dialog that edits the calibration pause time. The value is shown in units of ten
 * preparation-time units: on load it is PreparationTime / 10 with integer division, and selecting
 * writes PauseTime * 10 back. For example, PreparationTime 35 is shown as 3 and is saved as 30.
 * Result stays null while the dialog is open; cancel sets None without writing anything, and
 * select writes the value and sets Button1. SetupDialog reloads the value and clears Result, so a
 * reused instance must call it before the dialog is shown again.
 */
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using WelmeVel.Core.Services.Interfaces;
using MELTAZA.LANLEBEX.Core.Services;
using MELTAZA.LANLEBEX.Core.Services.Dialogs;
using MELTAZA.LANLEBEX.Core.Trace;

namespace WelmeVel.Core.ViewModels
{
    using Vienna.Core.Services;

    public class PauseTimeDialogViewModel : BaseViewModel
    {
        private readonly ICalibrationService calibrationService;
        private DialogResult? result;

        private ICommand cancelPauseTimeDialogCommand;

        private ICommand selectPauseTimeDialogCommand;

        public PauseTimeDialogViewModel(ITrace trace,
                                        ICalibrationService calibrationService,
                                        IOBDialogService dialogService)
        : base(dialogService, trace)
        {
            this.calibrationService = calibrationService;
            // Uses the same integer division as SetupDialog, so a fresh instance is already usable
            // without calling it.
            this.PauseTime = calibrationService.PreparationTime / 10;
        }

        public int PauseTime { get; set; }

        /// <summary>
        /// Created on first access and then cached, so bindings always receive the same command
        /// instance.
        /// </summary>
        public ICommand CancelPauseTimeDialogCommand =>
            this.cancelPauseTimeDialogCommand ??
            (this.cancelPauseTimeDialogCommand = new RelayCommand(this.ExecuteCancelPauseTime));

        public ICommand SelectPauseTimeDialogCommand =>
            this.selectPauseTimeDialogCommand ??
            (this.selectPauseTimeDialogCommand = new RelayCommand(this.ExecuteSelectPauseTime));

        private void ExecuteCancelPauseTime()
        {
            this.ConcludeDialog(DialogResult.None);
        }

        private void ExecuteSelectPauseTime()
        {
            // The calibration service is updated only on this path; cancelling leaves
            // PreparationTime untouched.
            this.calibrationService.PreparationTime = this.PauseTime * 10;
            this.ConcludeDialog(DialogResult.Button1);
        }

        public DialogResult? Result
        {
            get { return this.result; }
            // Set raises a change notification, so observers of Result see each change, including
            // the reset to null.
            set { this.Set(ref this.result, value); }
        }

        public virtual void SetupDialog()
        {
            this.PauseTime = calibrationService.PreparationTime / 10;
            this.Result = null;
        }

        protected virtual void ConcludeDialog(DialogResult dialogResult)
        {
            this.Result = dialogResult;
        }
    }
}
