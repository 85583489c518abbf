/*
 * Base for hand types. It holds the driver used to send commands, plus settings such as pattern
 * lists, speed scaling and device version. Subclasses override the pattern lists and extend
 * InitializeAsync, and the base initialization only reads speed scaling.
 */
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.MovementPatterns;
using BrivaNex.TaskHandling;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrivaNex.Prosthesis.Hand
{
    /// <summary>
    /// The prosthetic hand base class for all different hand versions.
    /// </summary>
    public class ProstheticHand
    {
        protected readonly BrivaNex driver = null;     

        /// <summary>
        /// The private protected constructor limits construction to derived classes in the same
        /// assembly.
        /// </summary>
        private protected ProstheticHand(BrivaNex driver)
        {
            this.driver = driver;
        }

        #region Settings      
        public bool IsUnkownProstheticHand { get; set; } = true;

        public virtual List<MovementPattern> AvailableMovementPatterns { get; set; } = null;

        // ATTENTION: Firmware specific version must be added for each hand!!!

        public SpeedScaling SpeedScaling { get; set; } = null;

        public virtual List<MovementPattern> TrainedMovementPatterns { get; set; } = null;
        

        public DeviceVersion Version { get; set; } = null;

        public virtual async Task InitializeAsync()
        {
            // Initialization continues even if this read fails, and SpeedScaling then stays null.
            var speedScalingResultType = (await ReadSpeedScalingAsync()).ResultType;
        }

        public async Task<TaskResult> ReadSpeedScalingAsync()
        {
            var sendCommandResult = await driver.SendCommandAsync(new IxravanCommand()
            {
                CommandType = "Pr", // Ask for bebionic speed scaling                    
                Parameter = new byte[] { 0x00 }
                // Parameter 
                // 0x00 = Read Speed Scalingfactor for 2-DOF Motors
                // 0x01 (Bebionic only) = Read Speed Scalingfactor for 3-DOF motor                       
            });

            if (sendCommandResult.ResultType == SendCommandResultType.Success)
            {
                // Only the first payload byte is kept, as the raw scaling value for the 2-DOF
                // motors selected by parameter 0x00.
                this.SpeedScaling = new SpeedScaling()
                {
                    RawValue = sendCommandResult.IxravanCommand.Response.Payload[0]
                };
            }

            return TaskResult.FromSendCommandResult(sendCommandResult);
        }

        public async Task<TaskResult> WriteSpeedScalingAsync()
        {
            // Sends the current SpeedScaling raw value back, so SpeedScaling must be set first,
            // for example by ReadSpeedScalingAsync; otherwise building the parameter throws
            // NullReferenceException.
            var sendCommandResult = await driver.SendCommandAsync(new IxravanCommand()
            {
                CommandType = "PR",
                Parameter = new byte[] { 0x00, this.SpeedScaling.RawValue }
            });

            return TaskResult.FromSendCommandResult(sendCommandResult);
        }        

        #endregion
    }
}
