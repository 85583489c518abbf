/*
 * Pattern pairing the ActiveIndex class id with the ActiveIndex motion id that DoMovementAsync
 * sends.
 */
using BrivaNex.Enumerations;

namespace BrivaNex.MovementPatterns.Hand
{
    public class ActiveIndex : MovementPattern
    {
        public override ClassId Id { get; } = ClassId.ActiveIndex;
        protected override MotionId MotionId { get; } = MotionId.ActiveIndex;        
    }

}
