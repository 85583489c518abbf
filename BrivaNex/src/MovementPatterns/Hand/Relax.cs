/*
 * Relax pattern that overrides only the class id and keeps the default motion id.
 */
using BrivaNex.Enumerations;

namespace BrivaNex.MovementPatterns.Hand
{
    public class Relax : MovementPattern
    {
        public override ClassId Id { get; } = ClassId.Relax;
    }
}
