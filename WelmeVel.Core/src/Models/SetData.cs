using BrivaNex.Recordings;

namespace WelmeVel.Core.Models
{
    /// <summary>
    /// One recording of a basic-set slot, under its recording id.
    /// </summary>
    public class SetData
    {
        /// <summary>
        /// The six basic-set slots, in the order of BasicSets.AllRecordings.
        /// </summary>
        public enum Sets
        {
            Set1,
            Set2,
            Set3,
            Set4,
            Set5,
            Set6
        }

        /// <summary>
        /// OkGreen: the recording of the slot is used; OkGreenStar: the new recording of a
        /// re-recorded slot is used; NotSelected: the slot is left out.
        /// </summary>
        public enum SetStates
        {
            NotRecorded,
            OkGreen,
            OkGreenStar,
            NotSelected
        }

        public SetData(Recording recording)
        {
            Recording = recording;
        }

        public int Key => Recording.Id;

        public Recording Recording { get; }
    }
}
