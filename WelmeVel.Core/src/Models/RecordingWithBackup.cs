using BrivaNex.Recordings;

namespace WelmeVel.Core.Models
{
    /// <summary>
    /// A basic-set slot. When the slot is recorded again, the earlier recording is kept as backup
    /// and the new one is temporary until a final set keeps one of them.
    /// </summary>
    public class RecordingWithBackup
    {
        public RecordingWithBackup(SetData.Sets set)
        {
            Set = set;
        }

        public SetData.Sets Set { get; }

        public Recording BackupRecording { get; private set; }

        public Recording TemporaryRecording { get; private set; }

        public SetData ActiveSet { get; private set; }

        public Recording ActiveRecording => ActiveSet?.Recording;

        public SetData.SetStates State { get; private set; } = SetData.SetStates.NotRecorded;

        public string SetDateTime => ActiveRecording?.StoredDate?.ToString("g");

        /// <summary>
        /// Recordings are added oldest first; the newest is active.
        /// </summary>
        public void AddRecording(Recording recording)
        {
            if (ActiveSet == null)
            {
                ActiveSet = new SetData(recording);
                State = SetData.SetStates.OkGreen;
                return;
            }

            BackupRecording = TemporaryRecording ?? ActiveRecording;
            TemporaryRecording = recording;
            ActiveSet = new SetData(recording);
            State = SetData.SetStates.OkGreenStar;
        }

        /// <summary>
        /// A re-recorded slot switches between its new and its backup recording; a slot with one
        /// recording switches between used and left out.
        /// </summary>
        public void ToggleState()
        {
            if (TemporaryRecording != null)
            {
                var useBackup = State == SetData.SetStates.OkGreenStar;
                ActiveSet = new SetData(useBackup ? BackupRecording : TemporaryRecording);
                State = useBackup ? SetData.SetStates.OkGreen : SetData.SetStates.OkGreenStar;
            }
            else if (ActiveSet != null)
            {
                State = State == SetData.SetStates.OkGreen ? SetData.SetStates.NotSelected : SetData.SetStates.OkGreen;
            }
        }
    }
}
