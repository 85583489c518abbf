/*
 * Forwards calibration commands for a Recording to the device driver held by the device service:
 * start, pause, continue, cancel and store. Start passes the preparation and recording times as
 * bytes, and store writes the returned payload back as the recording's id. The selected set index
 * is also mapped to a hand position.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using WelmeVel.Core.Services.Interfaces;
using BrivaNex;
using BrivaNex.Enumerations;
using BrivaNex.Recordings;
using BrivaNex.TaskHandling;

namespace WelmeVel.Core.Services
{
    public class CalibrationService : ICalibrationService
    {
		#region Constants

		const int DEFAULT_PREPARATION_TIME = 40;

		public const int DEFAULT_RECORDING_TIME = 40;

		#endregion


        readonly IMyonicDeviceService deviceService;

        public List<ClassId> DesiredMovements { get; private set; } = new List<ClassId>();

        public int RecordingTime { get; } = DEFAULT_RECORDING_TIME;

        /// <summary>
        /// Cast to byte when a recording starts, so values above 255 wrap, e.g. 300 becomes 44.
        /// </summary>
        public int PreparationTime { get; set; } = DEFAULT_PREPARATION_TIME;

        public CalibrationService(IMyonicDeviceService deviceService)
        {
            this.deviceService = deviceService;
        }

        /// <summary>
        /// Read by GetHandPositionForSelectedSetToCalibrate; two consecutive sets share one
        /// position.
        /// </summary>
        public int SelectedSetToCalibrateIndex { get; set; }

        /// <summary>
        /// Sets 0 and 1 are neutral, 2 and 3 arm bent, 4 and 5 extended; any other index gives
        /// Dummy, and negatives also give Neutral.
        /// </summary>
        public HandPosition GetHandPositionForSelectedSetToCalibrate()
        {
            if (SelectedSetToCalibrateIndex <= 1) return HandPosition.Neutral;
            if (SelectedSetToCalibrateIndex <= 3) return HandPosition.ArmBended;
            if (SelectedSetToCalibrateIndex <= 5) return HandPosition.Extended;

            return HandPosition.Dummy;
        }

        public async Task<TaskResult> ContinueRecordingAsync(Recording recording)
        {
            return await recording.PauseAndContinueRecordingAsync(deviceService.Driver, PauseState.Continue);
        }

        public async Task<TaskResult> PauseRecordingAsync(Recording recording)
        {
            return await recording.PauseAndContinueRecordingAsync(deviceService.Driver, PauseState.Pause);
        }

        public async Task<TaskResult> StopCalibrationAsync(Recording recording)
        {
			return await recording.CancelRecordingAsync(deviceService.Driver);
		}

        public async Task<TaskResult> StartCalibrationAsync(Recording recording)
        {
            // Both times go to the driver as bytes; the recording time is fixed at its default.
            return await recording.StartRecordingAsync(deviceService.Driver, (byte)PreparationTime, (byte)RecordingTime);
        }

        public async Task<TaskResult> StoreCalibrationAsync(Recording recording)
        {
            var result = await recording.StoreRecordingAsync(deviceService.Driver);

            // The id is taken from the payload whatever the result status; the caller gets the
            // result to check.
            recording.Id = result.Payload;
            return result;
        }
    }
}
