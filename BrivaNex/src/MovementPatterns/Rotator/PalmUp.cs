/*
 * Rotator pattern that maps the PalmUp class to the RotateRight motion sent by DoMovementAsync.
 */
using BrivaNex.Enumerations;

namespace BrivaNex.MovementPatterns.Rotator
{
    public class PalmUp : MovementPattern
    {
        public override ClassId Id { get; } = ClassId.PalmUp;
        protected override MotionId MotionId { get; } = MotionId.RotateRight;        
    }

}
