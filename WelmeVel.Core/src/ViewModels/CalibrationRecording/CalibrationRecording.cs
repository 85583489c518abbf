/*
 * Defines the calibration flow as a Stateless state machine starting in Idle, whose entry actions
 * call settable callbacks so a view model supplies the work. A button press moves Idle to
 * Starting, then the remaining-classes trigger leads to Prepare. Prepare and Recording alternate
 * on the preparation-time triggers, and a button press toggles Prepare with Paused. With no
 * classes left, Finishing goes to Idle on success or Error on failure. Abort from Starting,
 * Prepare, Paused or Recording runs Aborting and then AbortFinished returns to Idle. A null
 * callback makes its state's entry do nothing.
 */
using System;
using System.Threading.Tasks;
using Stateless;
using Stateless.Graph;

namespace WelmeVel.Core.ViewModels.CalibrationRecording
{
    public class CalibrationRecording
    {
        public CalibrationRecording()
        {
            // States with async entry actions must be entered through FireAsync; Stateless throws
            // if Fire enters them synchronously.
            CalibrationStateMachine = new StateMachine<State, Trigger>(State.Idle);

            // Abort is ignored in Idle, so aborting with nothing running is harmless; in
            // Finishing, Error and Aborting it is not permitted and Stateless throws.
            CalibrationStateMachine.Configure(State.Idle)
                                   .OnEntry(SetupIdle)
                                   .Ignore(Trigger.Abort)
                                   .Permit(Trigger.ButtonPressed, State.Starting);

            CalibrationStateMachine.Configure(State.Starting)
                                   .OnEntryAsync(StartCalibrationAsync)
                                   .Permit(Trigger.RemainingClassesToRecordNotZero, State.Prepare)
                                   .Permit(Trigger.Abort, State.Aborting);

            CalibrationStateMachine.Configure(State.Prepare)
                                   .OnEntryAsync(StartPrepareAsync)
                                   .Permit(Trigger.RemainingPreparationTimeZero, State.Recording)
                                   .Permit(Trigger.ButtonPressed, State.Paused)
                                   .Permit(Trigger.Abort, State.Aborting);

            CalibrationStateMachine.Configure(State.Paused)
                                   .OnEntryAsync(PauseCalibrationAsync)
                                   .Permit(Trigger.ButtonPressed, State.Prepare)
                                   .Permit(Trigger.Abort, State.Aborting);

            CalibrationStateMachine.Configure(State.Recording)
                                   .OnEntry(StartRecording)
                                   .Permit(Trigger.RemainingPreparationTimeNotZero, State.Prepare)
                                   .Permit(Trigger.RemainingClassesToRecordZero, State.Finishing)
                                   .Permit(Trigger.Abort, State.Aborting);

            CalibrationStateMachine.Configure(State.Finishing)
                                   .OnEntryAsync(FinishRecordingAsync)
                                   .Permit(Trigger.FinishedSuccessful, State.Idle)
                                   .Permit(Trigger.FinishedWithError, State.Error);

            // Error is left only through Reset.
            CalibrationStateMachine.Configure(State.Error)
                                   .Permit(Trigger.Reset, State.Idle);

            CalibrationStateMachine.Configure(State.Aborting)
                                   .OnEntryAsync(AbortAsync)
                                   .Permit(Trigger.AbortFinished, State.Idle);

            UmlDotGraph.Format(CalibrationStateMachine.GetInfo());
        }

        public Func<Task> AbortAsyncAction { get; set; }

        public Func<Task> FinishAsyncAction { get; set; }

        public Func<Task> PauseAsyncAction { get; set; }

        public Action SetupIdleAction { get; set; }

        public Func<Task> StartAsyncAction { get; set; }

        /// <summary>
        /// Receives the transition so the callback can tell whether Prepare was entered from
        /// Starting, Paused or Recording.
        /// </summary>
        public Func<StateMachine<State, Trigger>.Transition, Task> StartPrepareAsyncAction { get; set; }

        public Action StartRecordingAction { get; set; }

        public StateMachine<State, Trigger> CalibrationStateMachine { get; }

        private void SetupIdle()
        {
            SetupIdleAction?.Invoke();
        }

        private void StartRecording()
        {
            StartRecordingAction?.Invoke();
        }

        private async Task AbortAsync()
        {
            if (AbortAsyncAction == null) return;

            await AbortAsyncAction.Invoke();
        }

        private async Task FinishRecordingAsync()
        {
            if (FinishAsyncAction == null) return;

            await FinishAsyncAction.Invoke();
        }

        private async Task StartCalibrationAsync()
        {
            if (StartAsyncAction == null) return;

            await StartAsyncAction.Invoke();
        }

        private async Task PauseCalibrationAsync()
        {
            if (PauseAsyncAction == null) return;

            await PauseAsyncAction.Invoke();
        }

        private async Task StartPrepareAsync(StateMachine<State, Trigger>.Transition transition)
        {
            if (StartPrepareAsyncAction == null) return;

            await StartPrepareAsyncAction?.Invoke(transition);
        }
    }
}
