using System;
using System.Collections.Generic;

namespace WelmeVel.Api.DeviceDataModels
{
    /// <summary>
    /// Recording access pattern used for hand setup.
    /// </summary>
    public class RecordingData
    {
        /// <summary>
        /// Id of default package.
        /// </summary>
        public int Id { get; set; }

        /// <summary>
        /// Movement pattern of included hold states.
        /// </summary>
        public List<string> MovementPattern { get; set; }

        /// <summary>
        /// Position of recording inside Basic Set Descriptor.
        /// </summary>
        public int Position { get; set; }

        /// <summary>
        /// Direction the Hand headings too.
        /// </summary>
        public string HandPosition { get; set; }

        /// <summary>
        /// UTC timestamp when recording has been stored.
        /// </summary>
        public DateTime? StoredDate { get; set; }
    }
}
