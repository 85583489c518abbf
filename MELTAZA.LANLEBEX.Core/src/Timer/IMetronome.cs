using System;
using MELTAZA.LANLEBEX.Core.Utilities;

namespace MELTAZA.LANLEBEX.Core.Timer
{
    public interface IMetronome : IDisposedAware, IDisposable
    {
        event EventHandler<ElapsingEventArgs> Elapsing;

        void Run(TimeSpan interval);

        void HoldOn();
    }

    public interface IMetronomeFactory
    {
        IMetronome Create();
    }

    public class ElapsingEventArgs : EventArgs
    {
        public ElapsingEventArgs(DateTime signalTime)
        {
            SignalTime = signalTime;
        }

        public DateTime SignalTime { get; }
    }
}
