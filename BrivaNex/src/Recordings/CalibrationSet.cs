/*
 * Keeps a list of recordings behind a read-only view and lets each subclass decide through
 * ValidateRecording which recordings AddRecording accepts; removing and clearing skip that check.
 */
using System.Collections.Generic;

namespace BrivaNex.Recordings
{
    public abstract class CalibrationSet
    {
        protected List<Recording> internalRecordings;
        public IReadOnlyList<Recording> Recordings => internalRecordings;

        /// <summary>
        /// The passed list is stored by reference, so later changes the caller makes to that list
        /// show up in Recordings.
        /// </summary>
        public CalibrationSet(List<Recording> recordings = null)
        {
            if (recordings == null)
                recordings = new List<Recording>();

            internalRecordings = recordings;
        }

        /// <summary>
        /// Null or rejected recordings return false and leave the list unchanged; accepted ones are
        /// appended, even if the same recording is already present.
        /// </summary>
        public bool AddRecording(Recording recording)
        {
            if (recording == null)
                return false;

            if (!ValidateRecording(recording))
                return false;

            internalRecordings?.Add(recording);

            return Recordings != null;
        }

        public virtual void RemoveRecording(Recording recording)
        {
            if (recording != null)
                internalRecordings?.Remove(recording);
        }

        public virtual void ClearRecordings()
        {
            internalRecordings?.Clear();
        }


        protected abstract bool ValidateRecording(Recording recording);
    }
}
