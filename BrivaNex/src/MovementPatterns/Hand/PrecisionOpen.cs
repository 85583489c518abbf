/*
 * Pattern pairing the PrecisionOpen class id with the PrecisionOpen motion id that DoMovementAsync
 * sends.
 */
using BrivaNex.Enumerations;

namespace BrivaNex.MovementPatterns.Hand
{
    public class PrecisionOpen : MovementPattern
    {
        public override ClassId Id { get; } = ClassId.PrecisionOpen;
        protected override MotionId MotionId { get; } = MotionId.PrecisionOpen;          
    }

}
