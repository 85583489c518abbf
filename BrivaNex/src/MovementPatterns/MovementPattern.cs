using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.TaskHandling;
using System;
using System.Threading.Tasks;

namespace BrivaNex.MovementPatterns
{
    /// <summary>
    /// The movement patterns for the hand. 
    /// ATTTENTION: Add new Movement patterns in "GetTypeByClassificationId()"
    /// </summary>
    public class MovementPattern
    {       
        #region Configuration     
        /// <summary>
        /// Each subclass adds its own entry in GetTypeByClassificationId.
        /// </summary>
        public virtual ClassId Id { get; }
        
        #endregion

        #region Operation            

        /// <summary>
        /// Relax does not override this, so it keeps the enum default of 0.
        /// </summary>
        protected virtual MotionId MotionId { get; }

        /// <summary>
        /// Method to trigger a movement of the given hand. Speed between 0 (Stop) and 1000 (Max)
        /// </summary>
        public static async Task<TaskResult> DoMovementByIdAsync(BrivaNex driver, int motionId, int speed)
        {
            // Same wire format as DoMovementAsync, but the motion id is cast straight to a byte,
            // so only the low 8 bits are sent.
            var sendCommandResult = await driver.SendCommandAsync(new IxravanCommand()
            {
                CommandType = "PC", // Request PC: Perform classification
                Parameter = new byte[] {
                    (byte)motionId,           // Class id
                    (byte)(speed & 0x00FF),   // Low byte for rate of movement 
                    (byte)(speed >> 8)        // High byte for rate of movement
                }
            }, 500);

            return TaskResult.FromSendCommandResult(sendCommandResult);
        }

        /// <summary>
        /// Method to trigger a movement of the given hand. Speed between 0 (Stop) and 1000 (Max)
        /// </summary>
        public async Task<TaskResult> DoMovementAsync(BrivaNex driver, int speed)
        {            
            var sendCommandResult = await driver.SendCommandAsync(new IxravanCommand() 
            {
                CommandType = "PC", // Request PC: Perform classification
                Parameter = new byte[] {
                    (byte)MotionId,           // Class id
                    (byte)(speed & 0x00FF),   // Low byte for rate of movement 
                    (byte)(speed >> 8)        // High byte for rate of movement
                }
            }, 500);

            return TaskResult.FromSendCommandResult(sendCommandResult);
        }
        #endregion

        /// <summary>
        /// Maps a classification id to its pattern type. Any id not listed throws
        /// IndexOutOfRangeException rather than returning Unknown.
        /// </summary>
        public static Type GetTypeByClassificationId(int id)
        {
            switch ((ClassId)id)
            {                
                case ClassId.Unknown:
                    return typeof(Hand.Unknown);
                case ClassId.Relax:
                    return typeof(Hand.Relax);
                case ClassId.OpenHand:
                    return typeof(Hand.OpenHand);
                case ClassId.TripodGrip:
                    return typeof(Hand.TripodGrip);
                case ClassId.CloseHand:
                    return typeof(Hand.CloseHand);
                case ClassId.ActiveIndex:
                    return typeof(Hand.ActiveIndex);
                case ClassId.PrecisionOpen:
                    return typeof(Hand.PrecisionOpen);
                case ClassId.PrecisionClose:
                    return typeof(Hand.PrecisionClose);
                case ClassId.PalmDown:
                    return typeof(Rotator.PalmDown);
                case ClassId.PalmUp:
                    return typeof(Rotator.PalmUp);              

                default:
                    throw new IndexOutOfRangeException("No movement type for classification index.");
            }
        }
    }
}
