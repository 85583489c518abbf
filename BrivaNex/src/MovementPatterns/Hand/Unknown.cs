/*
 * Pattern for ClassId.Unknown; both of its ids keep their default enum value.
 */
using BrivaNex.Enumerations;

namespace BrivaNex.MovementPatterns.Hand
{
    public class Unknown : MovementPattern
    {
        public override ClassId Id { get; }
        protected override MotionId MotionId { get; } 
    }
}
