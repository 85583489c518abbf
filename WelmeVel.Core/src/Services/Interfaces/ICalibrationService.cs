using System.Collections.Generic;
using System.Threading.Tasks;
using BrivaNex.Enumerations;
using BrivaNex.Recordings;
using BrivaNex.TaskHandling;

namespace WelmeVel.Core.Services.Interfaces
{
    public interface ICalibrationService
    {
        List<ClassId> DesiredMovements { get; }

        int RecordingTime { get; }

        int PreparationTime { get; set; }

        int SelectedSetToCalibrateIndex { get; set; }

        HandPosition GetHandPositionForSelectedSetToCalibrate();

        Task<TaskResult> StartCalibrationAsync(Recording recording);

        Task<TaskResult> PauseRecordingAsync(Recording recording);

        Task<TaskResult> ContinueRecordingAsync(Recording recording);

        Task<TaskResult> StopCalibrationAsync(Recording recording);

        Task<TaskResult> StoreCalibrationAsync(Recording recording);
    }
}
