/*
 * Plain data holder for one contraction sample: the elapsed time since start, the summed electrode
 * signal and the recognized class.
 */
using System;

namespace BrivaNex.Prosthesis.MyoPlusMaster
{
    public class ContractionProgress
    {
        public TimeSpan ElapsedTimeSinceStart { get; set; }
        public int ElectrodeSignalSum { get; set; }
        public byte RecognizedClass { get; set; }
    }
}
