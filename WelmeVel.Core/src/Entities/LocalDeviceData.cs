using System;
using SQLite;

namespace WelmeVel.Core.Entities
{
    /// <summary>
    /// A device data snapshot (JSON) of one user, kept until it is uploaded.
    /// </summary>
    public class LocalDeviceData
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }

        public string Data { get; set; }

        public DateTime TimeStamp { get; set; }

        public bool IsSynchronized { get; set; }

        public string UserId { get; set; }
    }
}
