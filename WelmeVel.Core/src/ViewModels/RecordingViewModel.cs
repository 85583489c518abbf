/*
 * Wraps one Recording as a list item for binding: its id, stored date, movement pattern ids and
 * hand and device flags, plus selection and lock state that commands toggle. FromRecording builds
 * an instance and marks it locked when its id is in the given locked-id list. The lock button
 * shows when the recording may be locked or already is locked. For that reason the setters of
 * IsLocked and CanLock both raise a change for IsLockVisible, and CanLock also refreshes the lock
 * command's enabled state.
 */
using System.Collections.Generic;
using System.Linq;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using BrivaNex.Enumerations;
using BrivaNex.Recordings;

namespace WelmeVel.Core.ViewModels
{
    public class RecordingViewModel : ViewModelBase
    {
        private List<int> motionClasses;
        private string date;
        private int id;
        private bool isBeBionic;
        private bool isRightHand;
        private bool isLocked;
        private bool isSelected;
        private RelayCommand toggleSelectedCommand;
        private RelayCommand lockRecordingCommand;
        private bool canLock;

        public List<int> MotionClasses
        {
            get => motionClasses;
            set => Set(ref motionClasses, value);
        }

        public string Date
        {
            get => date;
            set => Set(ref date, value);
        }

        public int Id
        {
            get => id;
            set => Set(ref id, value);
        }

        public bool IsBeBionic
        {
            get => isBeBionic;
            set => Set(ref isBeBionic, value);
        }

        public bool IsRightHand
        {
            get => isRightHand;
            set => Set(ref isRightHand, value);
        }

        /// <summary>
        /// Keeps the source recording for callers; only FromRecording sets it.
        /// </summary>
        public Recording Recording { get; private set; }

        public bool IsLocked
        {
            get => isLocked;
            set
            {
                Set(ref isLocked, value);
                RaisePropertyChanged(nameof(IsLockVisible));
            }
        }

        public bool CanLock
        {
            get => canLock;
            // Reading LockRecordingCommand here creates the command on first use, so this setter
            // also works inside the object initializer of FromRecording.
            private set
            {
                canLock = value;
                LockRecordingCommand.RaiseCanExecuteChanged();
                RaisePropertyChanged(nameof(IsLockVisible));
            }
        }

        /// <summary>
        /// Example: CanLock false with IsLocked true still shows the lock, so a locked recording
        /// keeps its indicator even where locking is not allowed.
        /// </summary>
        public bool IsLockVisible => CanLock || IsLocked;

        public bool IsSelected
        {
            get => isSelected;
            set => Set(ref isSelected, value);
        }

        public RelayCommand ToggleSelectedCommand =>
            toggleSelectedCommand ?? (toggleSelectedCommand = new RelayCommand(ToggleSelected));

        public RelayCommand LockRecordingCommand =>
            lockRecordingCommand ?? (lockRecordingCommand = new RelayCommand(ToggleLockRecording, () => CanLock));

        /// <summary>
        /// Runs only while CanLock is true, because the command's can-execute delegate reads it.
        /// </summary>
        private void ToggleLockRecording()
        {
            IsLocked = !isLocked;
        }

        private void ToggleSelected()
        {
            IsSelected = !IsSelected;
        }

        public static RecordingViewModel FromRecording(Recording recording, List<int> lockedIds, bool canLockTristateButton = false, bool isRightHand = false, bool isBebionic = false)
        {
            // lockedIds must not be null; Contains scans the list, so the cost grows with the
            // number of locked ids.
            var isLocked = lockedIds.Contains(recording.Id);
            // Date stays null when StoredDate is null; "G" gives the general date and long time in
            // the current culture.
            var vm = new RecordingViewModel
                     {
                         Recording = recording,
                         Id = recording.Id,
                         Date = recording.StoredDate?.ToString("G"),
                         MotionClasses = recording.MovementPatternIds.Select(x => (int)x).ToList(),
                         IsRightHand = isRightHand,
                         IsBeBionic = isBebionic,
                         isLocked = isLocked,
                         CanLock = canLockTristateButton,
                     };
            return vm;
        }
    }
}
