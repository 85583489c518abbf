/*
 * Holds a calibration set that accepts only recordings whose issuer is OT and counts as completed
 * once there are recordings for every position from 0 to 5. It also lists the movement patterns to
 * record, adding the two palm rotations only when a rotator is attached.
 */
using BrivaNex.Enumerations;
using System.Collections.Generic;
using System.Linq;

namespace BrivaNex.Recordings
{
    public class BasicSet : CalibrationSet
    {
        private const int COMPLETE_BASIC_SET_RECORDINGS_COUNT = 6;

        public BasicSet(List<Recording> recordings = null) : base(recordings)
        {
        }

        public bool IsCompleted => IsComplete();

        public static List<ClassId> GetMovementPatternsForRecording(bool isRotatorAttached)
        {
            var list = new List<ClassId>()
            {
                ClassId.OpenHand,
                ClassId.CloseHand
            };
            if (isRotatorAttached)
            {
                list.Add(ClassId.PalmUp);
                list.Add(ClassId.PalmDown);
            }

            return list;
        }

        protected override bool ValidateRecording(Recording recording) => recording.Issuer == Issuer.OT;

        /// <summary>
        /// Needs at least six recordings covering each position 0 to 5. Six recordings at positions
        /// 0, 1, 2, 3, 4, 4 fail because none has position 5, while extra or repeated positions
        /// beyond that are allowed.
        /// </summary>
        private bool IsComplete()
        {
            if (Recordings == null || Recordings.Count < COMPLETE_BASIC_SET_RECORDINGS_COUNT)
                return false;

            // check that there were recordings with position 0-5
            for (var expectedPosition = 0; expectedPosition < COMPLETE_BASIC_SET_RECORDINGS_COUNT; ++expectedPosition)
            {
                if (!Recordings.Any(rec => rec.Position == expectedPosition))
                    return false;
            }

            return true;
        }
    }
}
