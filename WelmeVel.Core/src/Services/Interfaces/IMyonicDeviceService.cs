using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using BrivaNex.Enumerations;
using BrivaNex.Recordings;
using BrivaNex.TaskHandling;
using Vienna.Core.Services;

namespace WelmeVel.Core.Services.Interfaces
{
    public delegate void ClassifierUpdatedEventHandler(object sender, EventArgs e);

    public delegate void NumbersOfActiveElectrodesChangedEventHandler(object sender, int numberOfActiveElectrodes);

    /// <summary>
    /// The prosthesis service: the driver of the selected device, its live signals and overlays,
    /// and the classifier and recording handling on top of it.
    /// </summary>
    public interface IMyonicDeviceService : IDeviceService
    {
        BrivaNex.BrivaNex Driver { get; }

        event ClassifierUpdatedEventHandler ClassifierUpdated;

        event NumbersOfActiveElectrodesChangedEventHandler NumbersOfActiveElectrodesChanged;

        float CurrentContraction { get; }

        float NormScale { get; }

        void SwitchNormScale(bool min);

        float[] Signals { get; }

        float[][] Overlays { get; }

        bool?[] OverlaySelection { get; }

        float[][] OverlaysFiltered { get; }

        float[] NormalizeCurve(float[] inVec);

        int NumberOfElectrodes { get; }

        Task<bool> SwitchMovementStateAsync(int id);

        Task<bool> EnableStandardClassifierAsync(bool enabled);

        Task<TaskResult> CreateClassifierAsync(IEnumerable<Recording> recordings, bool isStoredClassifier = false);

        Task<TaskResult> CreateFinalSetAsync(IEnumerable<Recording> recordings);

        Task<TaskResult> UpdateClassifierAsync(IEnumerable<Recording> recordings = null);

        IEnumerable<Recording> GetIdsOfAllUserAndBasicRecordings();

        Task<bool> ProsthesisIsAlreadyDefinedAsync();

        Task<bool> SetAmputationSideAndDefaultMotionMappingAsync(AmputationSide amputationSide, bool mappingIsPermanent);
    }
}
