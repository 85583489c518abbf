/*
 * Pattern pairing the PrecisionClose class id with the PrecisionClose motion id that
 * DoMovementAsync sends.
 */
using BrivaNex.Enumerations;

namespace BrivaNex.MovementPatterns.Hand
{
    public class PrecisionClose : MovementPattern
    {
        public override ClassId Id { get; } = ClassId.PrecisionClose;
        protected override MotionId MotionId { get; } = MotionId.PrecisionClose;        
    }

}
