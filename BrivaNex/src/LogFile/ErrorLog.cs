/*
 * Collects error log text: each accepted entry drops its first byte, decodes the rest as UTF-8,
 * and appends one string per read to ErrorLogData.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BrivaNex.LogFile
{
    public class ErrorLog : LogFile
    {
        public List<string> ErrorLogData { get; set; } = new List<string>();

        public ErrorLog(BrivaNex driver) : base(driver)
        {
        }

        protected override bool ParseReceivedLogFileData(byte[] receivedData)
        {
            // A payload of fewer than two bytes has no text after the leading byte, so it is
            // reported as a failed parse.
            if (receivedData.Length >= 2)
            {
                byte[] errorMessageBytes = new byte[receivedData.Length - 1];
                Buffer.BlockCopy(receivedData, 1, errorMessageBytes, 0, receivedData.Length - 1);

                string asciiDataEntry = System.Text.Encoding.UTF8.GetString(errorMessageBytes, 0, errorMessageBytes.Length);

                ErrorLogData.Add(asciiDataEntry);

                return true;
            }

            return false;
        }
    }
}
