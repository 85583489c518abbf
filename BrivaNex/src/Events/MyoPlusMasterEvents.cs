using System;

namespace BrivaNex.Events
{
    /// <summary>
    /// Raised for every dump: the electrode signals (0..5) and the dump's recording state.
    /// </summary>
    public delegate void MyoSignalsReceivedEventHandler(object sender, float[] myoSignals, TimeSpan remainingRecordingTime,
        TimeSpan remainingPreparationTime, byte electrodeSignalNoiseMask, byte activeElectrodes, byte remainingClassesToRecord);

    public delegate void RecognizedMotionClassChangedEventHandler(object sender, byte previousMotionClassId, byte newMotionClassId);

    public delegate void IsDigitalHandAttachedChangedEventHandler(object sender, bool isDigitalHandAttached);
}
