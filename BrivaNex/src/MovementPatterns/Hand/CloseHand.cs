/*
 * Close-hand classification pattern that sends the TripodGrip motion id when DoMovementAsync runs.
 */
using BrivaNex.Enumerations;

namespace BrivaNex.MovementPatterns.Hand
{
    public class CloseHand : MovementPattern
    {
        public override ClassId Id { get; } = ClassId.CloseHand;
        protected override MotionId MotionId { get; } = MotionId.TripodGrip;        
    }

}
