/*
 * Turns one activity log entry into per-motion counters keyed by MotionId name. The expected
 * payload is 45 bytes. Its first byte is skipped, and the remaining 44 bytes are split into eleven
 * 4-byte unsigned counters.
 */
using BrivaNex.Commands;
using BrivaNex.Enumerations;
using BrivaNex.Helper;
using BrivaNex.TaskHandling;
using System;
using System.Collections.Generic;

namespace BrivaNex.LogFile
{
    public class ActivityLog : LogFile
    {   
        private const int NUMBER_OF_COUNTER = 11;

        public Dictionary<string, uint> ActivityCounter { get; set; } = new Dictionary<string, uint>();

        public ActivityLog(BrivaNex driver) : base(driver)
        {
        }

        protected override bool ParseReceivedLogFileData(byte[] receivedData)
        {
            // Any other length is rejected and leaves the previous counters untouched, because
            // Clear runs only after this check.
            if (receivedData.Length == 45)
            {
                byte[] logfileData = new byte[44];
                Buffer.BlockCopy(receivedData, 1, logfileData, 0, 44);

                var counterList = logfileData.Divide(NUMBER_OF_COUNTER);
                // Clearing first keeps Add from throwing on duplicate keys when an entry is read
                // again.
                ActivityCounter.Clear();

                // BitConverter reads each counter in the host's byte order, and each counter's
                // meaning is fixed by its chunk index.
                ActivityCounter.Add(MotionId.GloveMode.ToString(), BitConverter.ToUInt32(counterList[0], 0));
                ActivityCounter.Add(MotionId.MbFutureMot1.ToString(), BitConverter.ToUInt32(counterList[1], 0));
                ActivityCounter.Add(MotionId.OpenHand.ToString(), BitConverter.ToUInt32(counterList[2], 0));
                ActivityCounter.Add(MotionId.TripodGrip.ToString(), BitConverter.ToUInt32(counterList[3], 0));
                ActivityCounter.Add(MotionId.PowerGrip.ToString(), BitConverter.ToUInt32(counterList[4], 0));
                ActivityCounter.Add(MotionId.ActiveIndex.ToString(), BitConverter.ToUInt32(counterList[5], 0));
                ActivityCounter.Add(MotionId.PrecisionOpen.ToString(), BitConverter.ToUInt32(counterList[6], 0));
                ActivityCounter.Add(MotionId.PrecisionClose.ToString(), BitConverter.ToUInt32(counterList[7], 0));
                ActivityCounter.Add(MotionId.MbFutureMot3.ToString(), BitConverter.ToUInt32(counterList[8], 0));
                ActivityCounter.Add(MotionId.RotateLeft.ToString(), BitConverter.ToUInt32(counterList[9], 0));
                ActivityCounter.Add(MotionId.RotateRight.ToString(), BitConverter.ToUInt32(counterList[10], 0));
                return true;
            }

            return false;
        }
    }
}
