namespace BrivaNex.Commands
{
    /// <summary>
    /// Command letters of the master unit, battery and recordings. Like the other commands, the
    /// first letter names the family and is the type byte of the response.
    /// </summary>
    public static class MasterCommandTypes
    {
        /// <summary>"Mv": ASCII "cpNumber,firmwareVersion,hardwareVersion", e.g. "353,2.1.0,1.0".</summary>
        public const string ReadVersion = "Mv";

        /// <summary>
        /// "Ms": [flags, number of electrodes]; flag bits: 0 digital hand attached, 1 rotator attached,
        /// 2 standard classifier active, 3 classifier saved, 4 Bluetooth enabled, 5 cuff, 6 electrodes missing.
        /// </summary>
        public const string ReadStatus = "Ms";

        /// <summary>"MB" [0/1]: Bluetooth stays on (1) or off (0) after the connection ends.</summary>
        public const string WriteBluetoothMode = "MB";

        /// <summary>"Eg": 6 bytes bit mask of the current embedded software errors (not the error log).</summary>
        public const string ReadEmbeddedSoftwareErrors = "Eg";

        /// <summary>"Bl": [level in percent].</summary>
        public const string ReadBatteryLevel = "Bl";

        /// <summary>
        /// "Sl": [remaining count] followed by one entry per stored recording:
        /// idLo idHi position handPosition issuer storedDate(UInt32 LE, Unix seconds) classCount classIds...
        /// </summary>
        public const string ListRecordings = "Sl";

        /// <summary>"Sr" [prep, rec (100 ms units), handPosition, position, issuer, classIds...]: starts a recording.</summary>
        public const string StartRecording = "Sr";

        /// <summary>"Sp" [PauseState].</summary>
        public const string PauseRecording = "Sp";

        /// <summary>"Sc": cancels the running recording.</summary>
        public const string CancelRecording = "Sc";

        /// <summary>"Ss": stores the finished recording; answers its id (Int16 LE).</summary>
        public const string StoreRecording = "Ss";

        /// <summary>"Sd" [Int16 LE ids...]: deletes these recordings.</summary>
        public const string DeleteRecordings = "Sd";

        /// <summary>"SD": deletes every recording issued by the user.</summary>
        public const string DeleteAllUserRecordings = "SD";
    }
}
