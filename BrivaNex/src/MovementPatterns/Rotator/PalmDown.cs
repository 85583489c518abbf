/*
 * Rotator pattern that maps the PalmDown class to the RotateLeft motion sent by DoMovementAsync.
 */
using BrivaNex.Enumerations;

namespace BrivaNex.MovementPatterns.Rotator
{
    public class PalmDown : MovementPattern
    {
        public override ClassId Id { get; } = ClassId.PalmDown;
        protected override MotionId MotionId { get; } = MotionId.RotateLeft;     
    }

}
