/*
 * Storable row form of a device, keyed by an auto-incremented Id. FromDevice builds a fresh row
 * and UpdateFromDevice refreshes an existing one in place, so both paths share one field mapping.
 */
using SQLite;
using Vienna.Core.Model;

namespace Vienna.Core.Entities
{
    public class ObDeviceEntity
    {
        [PrimaryKey, AutoIncrement]
        public int Id { get; set; }
        public byte[] Token { get; set; }
        public string CustomName { get; set; }
        public string DiscoveredName { get; set; }
        public string BluetoothAddress { get; set; }
        public string LastTimeConnectedAsString { get; set; }
        public string PinCode { get; set; }

        /// <summary>
        /// Id is never copied from the device, so an updated row keeps its own key.
        /// </summary>
        public void UpdateFromDevice(ObDevice device)
        {
            Token = device.Token;
            CustomName = device.CustomName;
            BluetoothAddress = device.BluetoothAddress;
            // The time is converted to UTC and saved as text without fractions or zone marker,
            // e.g. local 14:05:30.7 at UTC+2 becomes "… 12:05:30".
            LastTimeConnectedAsString = device.LastTimeConnected.ToUniversalTime().ToString("yyyy-MM-dd HH:mm:ss");
            PinCode = device.PinCode;
            DiscoveredName = device.DiscoveredName;
        }
        
        public static ObDeviceEntity FromDevice(ObDevice device)
        {
            var deviceEntity = new ObDeviceEntity();
            deviceEntity.UpdateFromDevice(device);
            return deviceEntity;
        }
    }
}
