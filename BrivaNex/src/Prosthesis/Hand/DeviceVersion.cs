/*
 * Parses a comma-separated string into an integer CP number from the first field and a
 * System.Version from the second.
 */
using System;

namespace BrivaNex.Prosthesis.Hand
{
    public class DeviceVersion
    {
        public int CpNumber { get; set; }
        public Version FirmwareVersion { get; set; }

        public static DeviceVersion FromString(string versionString)
        {
            // Fields after the second are ignored. A missing second field throws from the indexer,
            // and unparsable text throws from Parse.
            var elements = versionString.Split(new char[] { ',' });

            int cpNumber = int.Parse(elements[0]);
            Version firmwareVersion = Version.Parse(elements[1]);

            DeviceVersion deviceVersion = new DeviceVersion()
            {
                CpNumber = cpNumber,
                FirmwareVersion = firmwareVersion
            };

            return deviceVersion;
        }
    }
}
