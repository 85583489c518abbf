/*
 * Wraps the outcome of a device task as a result type plus an error code, with a generic variant
 * that also carries a payload. Results come either from the static factories or from translating a
 * command-send outcome, where a timeout maps to TimedOut, a response mismatch and a disconnect
 * both collapse into Failed, and an error reply becomes FailedWithErrorCode. Only the translation
 * from a full send result copies the device's error code, and an unlisted result type throws
 * ArgumentOutOfRangeException.
 */
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using System;

namespace BrivaNex.TaskHandling
{
    public class TaskResult<TResult> : TaskResult
    {
        public TResult Payload { get; set; }

        /// <summary>
        /// Marks the result Success and stores the given value as is, leaving ErrorCode at 0.
        /// </summary>
        public static TaskResult<TResult> SuccessfulResult(TResult result)
        {
            return new TaskResult<TResult>
            {
                ResultType = TaskResultType.Success,
                Payload = result
            };
        }
    }

    public static class ResultTypeExtensions
    {
        /// <summary>
        /// Gives the same type mapping as FromSendCommandResult, but since it gets only the bare
        /// result type it cannot carry an error code.
        /// </summary>
        public static TaskResultType ToTaskResultType(this SendCommandResultType sendCommandResultType)
        {
            switch (sendCommandResultType)
            {
                case SendCommandResultType.Undefined:
                    return TaskResultType.Undefined;
                case SendCommandResultType.TimedOut:
                    return TaskResultType.TimedOut;
                case SendCommandResultType.ResponseMismatch:
                    return TaskResultType.Failed;
                case SendCommandResultType.Disconnected:
                    return TaskResultType.Failed;
                case SendCommandResultType.ErrorReceived:
                    return TaskResultType.FailedWithErrorCode;
                case SendCommandResultType.Success:
                    return TaskResultType.Success;
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }
    }

    public class TaskResult
    {
        public int ErrorCode { get; set; }

        public TaskResultType ResultType { get; set; }

        /// <summary>
        /// Only the ErrorReceived branch reads the command's response, taking its ErrorCode; every
        /// other branch leaves ErrorCode at 0.
        /// </summary>
        public static TaskResult FromSendCommandResult(SendCommandResult<IxravanCommand> sendCommandResult)
        {
            switch (sendCommandResult.ResultType)
            {
                case SendCommandResultType.Undefined:
                    return new TaskResult()
                    {
                        ResultType = TaskResultType.Undefined
                    };
                case SendCommandResultType.TimedOut:
                    return new TaskResult()
                    {
                        ResultType = TaskResultType.TimedOut
                    };
                case SendCommandResultType.ResponseMismatch:
                    return new TaskResult()
                    {
                        ResultType = TaskResultType.Failed
                    };
                case SendCommandResultType.Disconnected:
                    return new TaskResult()
                    {
                        ResultType = TaskResultType.Failed
                    };
                case SendCommandResultType.ErrorReceived:
                    return new TaskResult()
                    {
                        ResultType = TaskResultType.FailedWithErrorCode,
                        ErrorCode = sendCommandResult.IxravanCommand.Response.ErrorCode
                    };
                case SendCommandResultType.Success:
                    return new TaskResult()
                    {
                        ResultType = TaskResultType.Success
                    };
                default:
                    throw new ArgumentOutOfRangeException();
            }
        }

        public static TaskResult SuccessfulResult()
        {
            return new TaskResult
            {
                ResultType = TaskResultType.Success
            };
        }

        public static TaskResult FailedResult()
        {
            return new TaskResult
            {
                ResultType = TaskResultType.Failed
            };
        }

        /// <summary>
        /// True only for Success; Undefined, TimedOut, Failed and FailedWithErrorCode all read as
        /// false.
        /// </summary>
        public bool IsSuccess => ResultType == TaskResultType.Success;
    }
}
