using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.TaskHandling;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

namespace BrivaNex.Recordings
{
    /// <summary>
    /// One calibration recording of the master unit: the classes recorded in one hand position.
    /// Id and StoredDate are known once the recording is stored on the device.
    /// </summary>
    public class Recording
    {
        public Recording(HandPosition handPosition, List<ClassId> movementPatternIds, int position, Issuer issuer)
        {
            HandPosition = handPosition;
            MovementPatternIds = movementPatternIds?.ToList() ?? new List<ClassId>();
            Position = position;
            Issuer = issuer;
        }

        public int Id { get; set; }

        public DateTime? StoredDate { get; set; }

        public HandPosition HandPosition { get; }

        public int Position { get; }

        public Issuer Issuer { get; }

        public List<ClassId> MovementPatternIds { get; }

        /// <summary>
        /// Starts recording this recording's classes after the preparation time; both times are in
        /// 100 ms units.
        /// </summary>
        public async Task<TaskResult> StartRecordingAsync(BrivaNex driver, byte preparationTime, byte recordingTime)
        {
            var parameter = new[] { preparationTime, recordingTime, (byte)HandPosition, (byte)Position, (byte)Issuer }
                .Concat(MovementPatternIds.Select(x => (byte)x)).ToArray();
            return TaskResult.FromSendCommandResult(await driver.SendCommandAsync(
                new IxravanCommand { CommandType = MasterCommandTypes.StartRecording, Parameter = parameter }, 6000));
        }

        public async Task<TaskResult> PauseAndContinueRecordingAsync(BrivaNex driver, PauseState pauseState)
        {
            return TaskResult.FromSendCommandResult(await driver.SendCommandAsync(
                new IxravanCommand { CommandType = MasterCommandTypes.PauseRecording, Parameter = new[] { (byte)pauseState } }, 6000));
        }

        public async Task<TaskResult> CancelRecordingAsync(BrivaNex driver)
        {
            return TaskResult.FromSendCommandResult(await driver.SendCommandAsync(
                new IxravanCommand { CommandType = MasterCommandTypes.CancelRecording }, 6000));
        }

        /// <summary>
        /// Stores the finished recording; the payload is the id the device gave it.
        /// </summary>
        public async Task<TaskResult<int>> StoreRecordingAsync(BrivaNex driver)
        {
            var result = await driver.SendCommandAsync(new IxravanCommand { CommandType = MasterCommandTypes.StoreRecording }, 6000);
            var payload = result.IxravanCommand?.Response?.Payload;
            if (result.ResultType == SendCommandResultType.Success && payload != null && payload.Length >= 2)
            {
                Id = BitConverter.ToInt16(payload, 0);
                StoredDate = DateTime.Now;
                driver.Prosthesis.MyoPlusMaster.RemainingRecordingCount--;
                return TaskResult<int>.SuccessfulResult(Id);
            }

            var taskResult = TaskResult.FromSendCommandResult(result);
            return new TaskResult<int> { ResultType = taskResult.IsSuccess ? TaskResultType.Failed : taskResult.ResultType, ErrorCode = taskResult.ErrorCode };
        }
    }
}
