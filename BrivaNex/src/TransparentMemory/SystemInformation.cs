/*
 * Writes system information as a UTF-8 JSON-like array of four quoted strings: operator name, a
 * yyyyMMddHHmm timestamp, app name and version. Each text field is length-restricted before
 * writing. Parsing removes NULs, brackets and quotes, splits on commas and assigns the first four
 * parts in order.
 */
using System;
using BrivaNex.Enumerations;
using BrivaNex.Events;
using BrivaNex.Helper;
using System.Text;
using System.Globalization;

namespace BrivaNex.TransparentMemory
{
    public class SystemInformation : TransparentMemoryItem
    {
        private const int APP_NAME_MAX_LENGTH = 12;
        private const int OT_NAME_MAX_LENGTH = 25;
        private const int APP_VERSION_MAX_LENGTH = 7;

        public override TransparentMemoryPartitionSize Size { get; set; } = TransparentMemoryPartitionSize.SystemInformation;

        public SystemInformation(BrivaNex driver) : base(driver)
        {
        }

        /// <summary>
        /// Has no default, unlike the other items, so it holds the enum's default value unless a
        /// caller sets it.
        /// </summary>
        public override TransparentMemoryStartAddress Address { get; set; }
        
        public string AppName { get; set; }

        public string OtName { get; set; }

        public DateTime Timestamp { get; set; }
        
        public string Version { get; set; }

        protected override byte[] GetTransparentMemoryItemData()
        {
            var stringBuilder = new StringBuilder();
            // Format: ["<ot name>","yyyyMMddHHmm","<app name>","<version>"]
            
            stringBuilder.Append("[\"");
            
            var otNameRestricted = OtName.RestrictStringLength(OT_NAME_MAX_LENGTH);
            stringBuilder.Append(otNameRestricted);
            stringBuilder.Append("\",\"");

            // InvariantCulture keeps the digits and format the same whatever the machine's
            // culture, matching the exact-format parse below.
            var timestampString = Timestamp.ToString("yyyyMMddHHmm", CultureInfo.InvariantCulture);
            stringBuilder.Append(timestampString);
            stringBuilder.Append("\",\"");

            var appNameRestricted = AppName.RestrictStringLength(APP_NAME_MAX_LENGTH);
            stringBuilder.Append(appNameRestricted);
            stringBuilder.Append("\",\"");

            var versionRestricted = Version.RestrictStringLength(APP_VERSION_MAX_LENGTH);
            stringBuilder.Append(versionRestricted);
            stringBuilder.Append("\"]");
            
            return Encoding.UTF8.GetBytes(stringBuilder.ToString());
        }

        protected override bool ParseReceivedTransparentMemoryItemData(byte[] receivedData)
        {
            //Format: ["<ot name>","yyyyMMddHHmm","<app name>","<version>"]
            if (receivedData == null ||
                receivedData.Length == 0)
            {
                // Null or empty input leaves all current values untouched.
                return false;
            }
            var receivedString =
                System.Text.Encoding.UTF8.GetString(receivedData).Replace('\0', ' ').Trim().Replace("[", string.Empty)
                    .Replace("]", string.Empty).Replace("\"", string.Empty);

            // Parts beyond the fourth are ignored. With fewer than four, every field is reset to
            // empty or default and false is returned.
            var parts = receivedString.Split(',');
            //check for missing parts
            if (parts.Length < 4)
            {
                //error, incorrect list of parameters
                OtName = "";
                Timestamp = new DateTime();
                AppName = "";
                Version = "";
                return false;
            }
           
            OtName = parts[0];
            // If the timestamp does not match yyyyMMddHHmm, Timestamp keeps its previous value
            // while the other fields are still updated and true is returned.
            if (DateTime.TryParseExact(parts[1], "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None,
                out var timestamp))
            {
                Timestamp = timestamp;
            }
            AppName = parts[2];
            Version = parts[3];

            return true;
        }
    }
}
