/*
 * Wraps a wrist rotator that offers palm-up and palm-down movement patterns and keeps a
 * SpeedScaling read from and written to the device through the shared driver. InitializeAsync only
 * performs the read. A SpeedScaling therefore exists only after a successful read or an explicit
 * assignment, and WriteSpeedScalingAsync needs one to be set first.
 */
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.MovementPatterns;
using BrivaNex.MovementPatterns.Rotator;
using BrivaNex.TaskHandling;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrivaNex.Prosthesis
{
    public class Rotator
    {
        public List<MovementPattern> AvailableMovementPatterns { get; set; } = new List<MovementPattern>()
        {
            new PalmUp(),
            new PalmDown(),
        };

        private readonly BrivaNex driver;

        public Rotator(BrivaNex driver)
        {
            this.driver = driver;
        }

        public SpeedScaling SpeedScaling { get; set; }

        public virtual async Task<TaskResult> InitializeAsync()
        {
            return await ReadSpeedScalingAsync();
        }

        // 0: Speed in open direction
        // 1: Speed in close direction
        public async Task<TaskResult> ReadSpeedScalingAsync()
        {
            // Index 1 is requested. On success the first reply byte becomes RawValue, which
            // SpeedScaling clamps to its range; on failure the previous SpeedScaling is kept.
            SendCommandResult<IxravanCommand> result = await this.driver.SendCommandAsync(new IxravanCommand { CommandType = "Pr", Parameter = new byte[] { 1 } }, 6_000);
            if(result.ResultType == SendCommandResultType.Success)
            {
                this.SpeedScaling = new SpeedScaling
                {
                    RawValue = result.IxravanCommand.Response.Payload[0]
                };
            }
            return TaskResult.FromSendCommandResult(result);
        }

        // 0: Speed in open direction
        // 1: Speed in close direction
        public async Task<TaskResult> WriteSpeedScalingAsync()
        {
            // Two bytes are sent: index 1 followed by the current raw value.
            byte[] parameter = new byte[2];
            parameter[0] = 1;
            parameter[1] = this.SpeedScaling.RawValue;
            SendCommandResult<IxravanCommand> result = await this.driver.SendCommandAsync(new IxravanCommand { CommandType = "PR", Parameter = parameter }, 6_000);
            return TaskResult.FromSendCommandResult(result);
        }
    }
}
