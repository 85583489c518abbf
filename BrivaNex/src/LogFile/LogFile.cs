using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.TaskHandling;
using System;
using System.Threading.Tasks;

namespace BrivaNex.LogFile
{
    public class LogFile
    {
        private readonly BrivaNex driver;

        public LogFile(BrivaNex driver)
        {
            this.driver = driver;
        }

        /// <summary>
        /// The log id is cast to a single byte, so values above 255 are truncated.
        /// </summary>
        public async Task<TaskResult<int>> ReadNumberOfLogFileEntriesAsync(int logfile)
        {
            #region Detailed description:        
            //Read how many logfile entries are available by using the command "La".
            //The response contains the number of logfile entries.
            //
            //Parameter: [1 byte]
            //1 byte for the logfile to read. Counted from "0x00" to "0x01FF".
            #endregion

            var productRequestResult = await driver.SendCommandAsync(new IxravanCommand()
            {
                CommandType = "La", Parameter = new byte[]
                {
                    (byte)logfile
                }
            });

            if (productRequestResult.ResultType == SendCommandResultType.Success)
            {
                var parameter = productRequestResult.IxravanCommand.Response.Payload;
                // Only the first payload byte is used, so the count is capped at 255.
                var readResult = new TaskResult<int> { ResultType = TaskResultType.Success, Payload = parameter[0] };                
                return readResult;
            }

            return new TaskResult<int> { ResultType = TaskResultType.Failed };
        }

        /// <summary>
        /// The parsed data is kept by the subclass, not returned. Payload stays null, and
        /// Failed means the subclass rejected the format.
        /// </summary>
        public async Task<TaskResult<byte[]>> ReadLogFileEntryAsync(int logfile, int entry)
        {
            #region Detailed description:
            //Read one entry of the log file by "Lm".
            //The payload contains the raw log file entry.
            //The mode is dependent on which log file is read.Refer to section 1.2 for switching between the log files and
            //section 4 for understanding the content.
            //To read all files sequential from "0x00" to "0x09" as to be assumed as typical.
            //
            //Parameter: [2 byte]
            //1 byte for the logfile to read. Counted from "0x00" to "0x01FF".
            //1 byte for the entry in the log file. Counted from "0x00" to "0x0A".
            //
            //In case of response types "Eg" or "Eh" can the Parameter have the following content:
            //Response: [ 6 byte ]
            //BitMask of current errors reported by the embedded software.This is NOT the error log!
            //Refer to section 8.4 and section 8.6.
            //HostCommError | RealTimeError | MyoBockError | PatternRecognitionError | InitPatternRecognitionError |
            //MotionCor-rectionError | InitMotionCorrectionError
            //Response:[ 32 byte ]
            //(Log file 0x00) Log file containing successful classification results and the corresponding MyoElectric Com-mand
            //values.
            //(Log file 0x01) Log file containing the number of triggered motion tasks (open, close, left , right) since last
            //log file reset.
            //(Log file 0x03) Log file containing the evaluation and determination of all single errors occurred since last
            //log file reset. 
            #endregion
            var productRequestResult = await driver.SendCommandAsync(new IxravanCommand()
            {
                CommandType = "Lm",
                Parameter = new byte[]
                {
                    (byte)logfile,
                    (byte)entry
                }
            });

            if (productRequestResult.ResultType == SendCommandResultType.Success)
            {
                var parameter = productRequestResult.IxravanCommand.Response.Payload;
                TaskResultType readResult =  ParseReceivedLogFileData(parameter) ? TaskResultType.Success : TaskResultType.Failed;

                return new TaskResult<byte[]> { ResultType = readResult };
            }
            else
            {
                return new TaskResult<byte[]> { ResultType = TaskResultType.Failed };
            }
        }
        public async Task<TaskResult> ClearLogFileEntryAsync(int logfile)
        {
            #region Detailed description:
            // Clear log files. Response to the clear log command is identical to the write motor status command.
            // Parameter : [ 1 byte ]
            // 1 byte for the logfile to be cleared.Counted from "0x00" to "0x01FF".All Log files can be cleared at once by
            // setting the bit flag "Activity_Log" in the status flag "Error_Status".
            #endregion

            var clearLogFile = await driver.SendCommandAsync(new IxravanCommand()
            {
                CommandType = "LC",
                Parameter = new byte[] { (byte)logfile }
            });
            return TaskResult.FromSendCommandResult(clearLogFile);
        }

        protected virtual bool ParseReceivedLogFileData(byte[] receivedData)
        {
            // The base class has no format of its own; only subclasses can parse entries.
            throw new NotImplementedException();
        }
    }
}
