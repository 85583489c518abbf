/*
 * Keeps a table from one-byte pattern codes to motion ids and syncs it with the device through the
 * driver. ReadAsync rebuilds the table from a "PA" response, and WriteAsync sends the current
 * table with a "Pa" command. The preset methods replace the whole table and then call WriteAsync,
 * so anything read earlier is dropped. The Mapping property is the state all methods share.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.TaskHandling;

namespace BrivaNex.Classifier
{
    //Mapping between the 10 code patterns and movement classes
    public class ClassificationMotionMapping
    {
        private readonly BrivaNex driver;
  
        public Dictionary<byte, MotionId> Mapping { get; set; } = new Dictionary<byte, MotionId>();

        public ClassificationMotionMapping(BrivaNex driver)
        {
            this.driver = driver;
        }

        /// <summary>
        /// An empty Mapping also counts as the don't-move state, because All returns true when
        /// there are no values.
        /// </summary>
        public bool IsInDontMoveState => Mapping.Values.All(value => value == MotionId.NoMovement);

        public async Task<TaskResult> ReadAsync()
        {
            var res = await driver.SendCommandAsync(new IxravanCommand { CommandType = "PA" }, 6000);

            // If the send fails, Mapping is left untouched and the failure is passed on through
            // FromSendCommandResult.
            if(res.ResultType == SendCommandResultType.Success)
            {
                // The payload is a list of (key, motion id) byte pairs. An odd length is rejected
                // before Mapping is cleared, so the old entries survive a malformed reply.
                if (res?.IxravanCommand?.Response?.Payload == null ||
                    res.IxravanCommand.Response.Payload.Length % 2 != 0)
                {
                    return new TaskResult { ResultType = TaskResultType.Failed };
                }

                Mapping.Clear();
                // For example, a 20-byte payload gives 10 entries.
                var cntEntries = res.IxravanCommand.Response.Payload.Length / 2;
                var reader = new BinaryReader(new MemoryStream(res.IxravanCommand.Response.Payload));

                for (int i = 0; i < cntEntries; i++)
                {
                    var key = reader.ReadByte();
                    // The byte is cast without a range check, so an unlisted byte becomes an
                    // unnamed MotionId value.
                    var value = (MotionId)reader.ReadByte();
                    // Mapping was cleared above, so if a key repeats in the payload, Add throws
                    // while the table is only partly rebuilt.
                    Mapping.Add(key, value);
                }
            }
      
            return TaskResult.FromSendCommandResult(res);
        }

        public async Task<TaskResult> ResetToDefaultsAsync(bool permanent)
        {
            // This sends the same "Pa" command as WriteAsync, but the parameter holds only the
            // permanent flag byte and no pairs.
            byte[] parameters = { (byte)(permanent ? 1 : 0) };

            var res = await driver.SendCommandAsync(new IxravanCommand { CommandType = "Pa", Parameter = parameters }, 6000);

            return TaskResult.FromSendCommandResult(res);
        }

        public async Task<TaskResult> WriteAsync(bool permanent)
        {
            var stream = new MemoryStream();
            var binWriter = new BinaryWriter(stream);
            // The flag byte comes first and the key/value pairs follow it, so ten entries give 1 +
            // 10 × 2 = 21 bytes. Pairs go out in the dictionary's enumeration order.
            binWriter.Write((byte) (permanent ? 1 : 0));

            foreach (var kvp in Mapping)
            {
                binWriter.Write(kvp.Key);
                binWriter.Write((byte)kvp.Value);
            }

            var res = await driver.SendCommandAsync(new IxravanCommand { CommandType = "Pa", Parameter = stream.ToArray() }, 6000);

            return TaskResult.FromSendCommandResult(res);
        }

        public async Task<TaskResult> DisableAllMovementsAsync(bool isPermanent)
        {
            // This assigns a new dictionary instead of clearing the old one, so any reference to
            // the previous Mapping object no longer sees changes.
            Mapping = new Dictionary<byte, MotionId>
            {
                { 0, MotionId.NoMovement },
                { 1, MotionId.NoMovement },
                { 2, MotionId.NoMovement },
                { 3, MotionId.NoMovement },
                { 4, MotionId.NoMovement },
                { 5, MotionId.NoMovement },
                { 6, MotionId.NoMovement },
                { 7, MotionId.NoMovement },
                { 8, MotionId.NoMovement },
                { 9, MotionId.NoMovement },
            };
            
            return await WriteAsync(isPermanent);
        }

        public async Task<TaskResult> WriteDefaultMappingAsync(bool isRightHand, bool isRotationEnabled, bool isPermanent)
        {
            // All three presets share codes 0 to 7. Only codes 8 and 9 change: with rotation on
            // they map to the two rotations, swapped between right and left hand, and with
            // rotation off they map to NoMovement.
            if(isRotationEnabled)
            {
                if(isRightHand)
                {
                    Mapping = new Dictionary<byte, MotionId>
                    {
                        { 0, MotionId.NoMovement },
                        { 1, MotionId.NoMovement },
                        { 2, MotionId.OpenHand },
                        { 3, MotionId.TripodGrip },
                        { 4, MotionId.PowerGrip },
                        { 5, MotionId.ActiveIndex },
                        { 6, MotionId.PrecisionOpen },
                        { 7, MotionId.PrecisionClose },
                        { 8, MotionId.RotateRight },
                        { 9, MotionId.RotateLeft },
                    };
                }
                else
                {
                    Mapping = new Dictionary<byte, MotionId>
                    {
                        { 0, MotionId.NoMovement },
                        { 1, MotionId.NoMovement },
                        { 2, MotionId.OpenHand },
                        { 3, MotionId.TripodGrip },
                        { 4, MotionId.PowerGrip },
                        { 5, MotionId.ActiveIndex },
                        { 6, MotionId.PrecisionOpen },
                        { 7, MotionId.PrecisionClose },
                        { 8, MotionId.RotateLeft },
                        { 9, MotionId.RotateRight },
                    };
                }
            }
            else
            {
                Mapping = new Dictionary<byte, MotionId>
                {
                    { 0, MotionId.NoMovement },
                    { 1, MotionId.NoMovement },
                    { 2, MotionId.OpenHand },
                    { 3, MotionId.TripodGrip },
                    { 4, MotionId.PowerGrip },
                    { 5, MotionId.ActiveIndex },
                    { 6, MotionId.PrecisionOpen },
                    { 7, MotionId.PrecisionClose },
                    { 8, MotionId.NoMovement },
                    { 9, MotionId.NoMovement },
                };
            }

            // Whatever WriteAsync returns is returned here; Mapping keeps the preset even if the
            // write fails.
            return await WriteAsync(isPermanent);
        }
    }
}
