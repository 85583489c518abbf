/*
 * Pattern pairing the OpenHand class id with the OpenHand motion id that DoMovementAsync sends.
 */
using BrivaNex.Enumerations;

namespace BrivaNex.MovementPatterns.Hand
{
    public class OpenHand : MovementPattern
    {
        public override ClassId Id { get; } = ClassId.OpenHand;
        protected override MotionId MotionId { get; } = MotionId.OpenHand;        
    }

}
