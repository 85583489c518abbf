using BrivaNex.Enumerations;
using System.Collections.Generic;

namespace BrivaNex.Recordings
{
    /// <summary>
    /// The recordings issued by the user.
    /// </summary>
    public class UserSet : CalibrationSet
    {
        public UserSet(List<Recording> recordings = null) : base(recordings)
        {
        }

        protected override bool ValidateRecording(Recording recording) => recording.Issuer == Issuer.User;
    }
}
