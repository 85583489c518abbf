/*
 * Android metronome factory that returns a new Metronome on each Create call.
 */
using MELTAZA.LANLEBEX.Core.Timer;

namespace MELTAZA.LANLEBEX.Core.Droid.Timer
{
    public sealed class OBMetronomeFactory : IMetronomeFactory
    {
        public OBMetronomeFactory()
        {
        }

        public IMetronome Create()
        {
            return new Metronome();
        }
    }
}
