/*
 * Pattern pairing the TripodGrip class id with the TripodGrip motion id that DoMovementAsync
 * sends.
 */
using BrivaNex.Enumerations;

namespace BrivaNex.MovementPatterns.Hand
{
    public class TripodGrip : MovementPattern
    {
        public override ClassId Id { get; } = ClassId.TripodGrip;
        protected override MotionId MotionId { get; } = MotionId.TripodGrip;        
    }

}
