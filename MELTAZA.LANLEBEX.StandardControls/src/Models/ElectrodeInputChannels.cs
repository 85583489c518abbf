using System;
using System.Collections.Generic;
using System.Linq;

namespace StandardControls.Models
{
    /// <summary>
    /// One electrode input of the cuff, numbered from 1, and whether it is in use.
    /// </summary>
    public class Electrode
    {
        public Electrode(int index, bool isActive)
        {
            Index = index;
            IsActive = isActive;
        }

        public int Index { get; }

        public bool IsActive { get; }
    }

    /// <summary>
    /// The electrode inputs of a cuff (1 to 8). Each input may be added once.
    /// </summary>
    public class ElectrodeInputChannels
    {
        public const int MaxChannels = 8;

        private readonly List<Electrode> electrodes = new List<Electrode>();

        public void Add(Electrode electrode)
        {
            if (electrode.Index < 1 || electrode.Index > MaxChannels || electrodes.Any(e => e.Index == electrode.Index))
            {
                throw new ArgumentException($"Invalid electrode input {electrode.Index}.", nameof(electrode));
            }

            electrodes.Add(electrode);
        }

        public int NumberOfActiveChannels => electrodes.Count(e => e.IsActive);

        /// <summary>
        /// A cuff without any active input reports nothing usable.
        /// </summary>
        public bool HasError => NumberOfActiveChannels == 0;
    }
}
