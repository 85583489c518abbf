/*
 * Bebionic hand state on top of the shared hand base. After the base reads speed scaling,
 * initialization reads open/open mode, then glove grip mode, then compliance values, each through
 * the driver's command round trip. Each read stores its value only when the command succeeds. Each
 * write sends a one-byte 0 or 1 flag and updates the cached property only after a successful send.
 */
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.MovementPatterns.Hand;
using BrivaNex.TaskHandling;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace BrivaNex.Prosthesis.Hand
{
    public class BebionicHand : ProstheticHand
    {
        #region BebionicVersions   
        public static readonly int[] BebionicFirmwareNumbers = new int[]
        {
            357, // v3 Development Kit
            358  // v3 Medical
        };
        #endregion

        public BebionicHand(BrivaNex driver) : base(driver)
        {
        }

        #region BebionicState   
        public bool IsGloveGripEnabled { get; private set; }

        public bool IsOpenOpenModeActive { get; private set; }

        /// <summary>
        /// Set only by CheckCompatibilityAsync during InitializeAsync, so it stays false if the
        /// compliance read fails.
        /// </summary>
        public bool IsCompatible { get; set; }

        public override async Task InitializeAsync()
        {
            // The returned TaskResults are not checked, so a failed read does not stop the later
            // ones.
            await base.InitializeAsync();
            await ReadOpenOpenModeAsync();
            await ReadGloveGripModeAsync();
            await CheckCompatibilityAsync();
        }

        /// <summary>
        /// Reads the current glove grip mode of the bebionic connected hand. This influences open/open and rotation
        /// </summary>
        public async Task<TaskResult> ReadGloveGripModeAsync()
        {
            var sendCommandResult = await driver.SendCommandAsync(new IxravanCommand()
            {
                CommandType = "Pg" // Ask for bebionic glove grip mode.
            });

            if (sendCommandResult.ResultType == SendCommandResultType.Success)
            {
                // Any nonzero first byte counts as enabled, while the open/open read requires
                // exactly 1.
                bool gloveGripEnabled = (sendCommandResult.IxravanCommand.Response.Payload[0] > 0);

                IsGloveGripEnabled = gloveGripEnabled;

            }
            return TaskResult.FromSendCommandResult(sendCommandResult);
        }

        /// <summary>
        /// Reads the current open/open mode status of the bebionic connected hand.
        /// <para>ATTENTION: For the correct reading the GloveGrip mode must also be read. Seee ReadGloveGripMode</para>
        /// </summary>
        public async Task<TaskResult> ReadOpenOpenModeAsync()
        {
            var sendCommandResult = await driver.SendCommandAsync(new IxravanCommand()
            {
                CommandType = "Px" // Ask for bebionic open/open mode.
            });

            if (sendCommandResult.ResultType == SendCommandResultType.Success)
            {
                // Only a value of exactly 1 marks the mode active; 0 or any other value clears it.
                IsOpenOpenModeActive = (sendCommandResult.IxravanCommand.Response.Payload[0] == 1);
            }

            return TaskResult.FromSendCommandResult(sendCommandResult);
        }

        /// <summary>
        /// Writes/Activate the glove grip mode of the bebionic connected hand. This influences open/open and rotation
        /// </summary>
        public async Task<TaskResult> WriteGloveMode(bool enable)
        {
            var sendCommandResult = await driver.SendCommandAsync(new IxravanCommand()
            {
                CommandType = "PG",
                Parameter = new byte[] { (enable ? (byte)0x01 : (byte)0x00) }
            });

            if (sendCommandResult.ResultType == SendCommandResultType.Success)
            {

                // The cached flag takes the requested value without re-reading the hand.
                IsGloveGripEnabled = enable;
            }

            return TaskResult.FromSendCommandResult(sendCommandResult);
        }

        /// <summary>
        /// Writes the open/open mode
        /// </summary>
        public async Task<TaskResult> WriteOpenOpenModeAsync(bool enable)
        {
            var sendCommandResult = await driver.SendCommandAsync(new IxravanCommand()
            {
                CommandType = "PX",
                Parameter = new byte[] { (enable ? (byte)0x01 : (byte)0x00) }
            });

            if (sendCommandResult.ResultType == SendCommandResultType.Success)
            {
                IsOpenOpenModeActive = enable;
            }

            return TaskResult.FromSendCommandResult(sendCommandResult);
        }

        /// <summary>
        /// Six hand patterns; neither rotator pattern is in this list.
        /// </summary>
        public override List<MovementPatterns.MovementPattern> AvailableMovementPatterns { get; set; } = new List<MovementPatterns.MovementPattern>()
        {
            new OpenHand(),
            new TripodGrip(),
            new CloseHand(),            
            new ActiveIndex(),
            new PrecisionOpen(),
            new PrecisionClose(), 
        };


        /// <summary>
        /// Expected bit mask for the four compliance bytes returned by the P? command.
        /// </summary>
        private static readonly byte[] defaultBebionicState = new byte[] { 7, 20, 0, 0 };

        private async Task<TaskResult> CheckCompatibilityAsync()
        {
            var sendCommandResult = await driver.SendCommandAsync(new IxravanCommand()
            {
                CommandType = "P?" // Get Bebionic compliance values
            });

            if (sendCommandResult.ResultType == SendCommandResultType.Success)
            {

                // OR-ing with the inverted mask sets every bit outside the mask, so the result is
                // 255 only when every bit in the mask is also set in the payload. Extra payload
                // bits are ignored. For example, mask 7 inverts to 0xF8: a payload byte of 0x05
                // gives 0xFD, which is incompatible, while 0x0F gives 0xFF. Bytes 2 and 3 have
                // mask 0, so they always give 255. A payload shorter than four bytes throws.
                byte givenCompliance0 = (byte)(sendCommandResult.IxravanCommand.Response.Payload[0] | ~defaultBebionicState[0]);
                byte givenCompliance1 = (byte)(sendCommandResult.IxravanCommand.Response.Payload[1] | ~defaultBebionicState[1]);
                byte givenCompliance2 = (byte)(sendCommandResult.IxravanCommand.Response.Payload[2] | ~defaultBebionicState[2]);
                byte givenCompliance3 = (byte)(sendCommandResult.IxravanCommand.Response.Payload[3] | ~defaultBebionicState[3]);


                if (givenCompliance0 != 255 || givenCompliance1 != 255 || givenCompliance2 != 255 || givenCompliance3 != 255)
                {
                    IsCompatible = false;
                }
                else
                {
                    IsCompatible = true;
                }
            }

            return TaskResult.FromSendCommandResult(sendCommandResult);
        }
        #endregion
    }
}
