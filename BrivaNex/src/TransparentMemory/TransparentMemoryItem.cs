/*
 * Base class for an area of device memory defined by a start address and a byte size. Subclasses
 * turn their state into bytes and parse received bytes back, while this class moves the bytes in
 * chunks of at most 128. ReadAsync gathers the whole area with tm commands before parsing it once.
 * WriteAsync sends the subclass's data with tM commands, each putting a two-byte address, low byte
 * first, ahead of its data.
 */
using System.Collections.Generic;
using System.Threading.Tasks;
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.Helper;
using BrivaNex.TaskHandling;

namespace BrivaNex.TransparentMemory
{
    public abstract class TransparentMemoryItem
    {
        private const int MAX_BYTES_PAYLOAD_PER_COMMAND = 128;
        private readonly BrivaNex driver;

        public TransparentMemoryItem(BrivaNex driver)
        {
            this.driver = driver;
        }

        public virtual TransparentMemoryStartAddress Address { get; set; }

        public virtual TransparentMemoryPartitionSize Size { get; set; }

        public async Task<TaskResult<int>> ReadAsync()
        {
            // Example: a size of 300 at address 0x0100 reads 128 bytes at 0x0100, 128 at 0x0180
            // and the last 44 at 0x0200.
            var bytesToRead = (int) Size;
            var startAddress = (int) Address;
            var receivedPayload = new List<byte>();

            while (bytesToRead > 0)
            {
                int bytesPerCommand;

                if (bytesToRead > MAX_BYTES_PAYLOAD_PER_COMMAND)
                    bytesPerCommand = MAX_BYTES_PAYLOAD_PER_COMMAND;
                else
                {
                    bytesPerCommand = bytesToRead;
                }

                // Only the low 16 bits of the address are sent, low byte first, followed by the
                // chunk length.
                var sendCommandResult = await driver.SendCommandAsync(new IxravanCommand
                {
                    CommandType = "tm",
                    Parameter = new[] { (byte)startAddress, (byte)(startAddress >> 8), (byte)bytesPerCommand }
                });

                // Any failure ends the read before parsing, so chunks already received are dropped
                // and the subclass keeps its earlier state. Payload then holds 2, or for
                // ErrorReceived the device's error code.
                switch (sendCommandResult.ResultType)
                {
                    case SendCommandResultType.ResponseMismatch:
                        return new TaskResult<int>
                        {
                            Payload = 2,
                            ResultType = TaskResultType.Failed
                        };
                    case SendCommandResultType.ErrorReceived:
                        return new TaskResult<int>
                        {
                            Payload = sendCommandResult.IxravanCommand.Response.ErrorCode,
                            ResultType = TaskResultType.Failed
                        };
                    case SendCommandResultType.Success:
                        // The address advances by the requested count, not by the number of bytes
                        // actually returned.
                        receivedPayload.AddRange(sendCommandResult.IxravanCommand.Response.Payload);
                        bytesToRead -= bytesPerCommand;
                        startAddress += bytesPerCommand;
                        break;
                    default:
                        return new TaskResult<int>
                        {
                            Payload = 2,
                            ResultType = TaskResultType.Failed
                        };
                }
            }

            // Payload is 0 on this path, and success depends only on what the subclass parser
            // returns.
            var result = ParseReceivedTransparentMemoryItemData(receivedPayload.ToArray())
                ? TaskResultType.Success
                : TaskResultType.Failed;

            return new TaskResult<int>
            {
                Payload = 0,
                ResultType = result
            };
        }

        public async Task<TaskResult> WriteAsync(int timeoutInMilliseconds = 6000)
        {
            var startAddress = (int)Address;
            var transparentMemoryItemData = GetTransparentMemoryItemData();

            // The length comes from the subclass data, not from Size, so a shorter array leaves
            // the rest of the area untouched, and an empty array sends nothing yet still reports
            // Success.
            var bytesToSend = transparentMemoryItemData.Length;
            while (bytesToSend > 0)
            {
                int bytesPerCommand;

                if (bytesToSend > MAX_BYTES_PAYLOAD_PER_COMMAND)
                    bytesPerCommand = MAX_BYTES_PAYLOAD_PER_COMMAND;
                else
                {
                    bytesPerCommand = bytesToSend;
                }

                var addressBytes = new []{ (byte)startAddress, (byte)(startAddress >> 8) } ;

                var payload = new byte[bytesPerCommand];
                // Offset Length minus bytesToSend is the first unsent byte; with 300 bytes, for
                // example, the third chunk copies 44 bytes from offset 256.
                System.Buffer.BlockCopy(transparentMemoryItemData, transparentMemoryItemData.Length - bytesToSend, payload, 0, bytesPerCommand);

                var parameter = addressBytes.Combine(payload);

                var sendCommandResult = await driver.SendCommandAsync(new IxravanCommand
                {
                    CommandType = "tM",
                    Parameter = parameter
                }, timeoutInMilliseconds);

                // The write stops at the first failed chunk. Chunks already sent stay written, and
                // the failure is translated through FromSendCommandResult.
                if (sendCommandResult.ResultType != SendCommandResultType.Success)
                {
                    return TaskResult.FromSendCommandResult(sendCommandResult);
                }

                startAddress += bytesPerCommand;
                bytesToSend -= bytesPerCommand;
            }

            return new TaskResult {ResultType = TaskResultType.Success};
        }

        protected abstract byte[] GetTransparentMemoryItemData();

        protected abstract bool ParseReceivedTransparentMemoryItemData(byte[] receivedData);
    }
}
