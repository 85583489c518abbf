/*
 * A bindable model of a Bluetooth device that holds its addresses, credentials, names and
 * connection state. CustomName, DiscoveredName and IsSelected notify through SetField. Assigning
 * ConnectionState also announces IsInitialized and then raises ConnectionStateChanged with the old
 * and new values. FromEntity builds an instance from an ObDeviceEntity.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Runtime.CompilerServices;
using Vienna.Core.Entities;
using Vienna.Core.Enumerations;
using BrivaNex;
using MELTAZA.LANLEBEX.Bluetooth;


namespace Vienna.Core.Model
{
    public class ObDevice : INotifyPropertyChanged
    {
        public delegate void ConnectionStateChangedEventHandler(
            object sender,
            ConnectionState previousState,
            ConnectionState newState);

        /// <summary>
        /// FromEntity overwrites this default with entity.CustomName, even when that is null.
        /// </summary>
        private string customName = "MyMyoDevice";
        private string discoveredName;
        private bool isSelected;
        private ConnectionState connectionState;

        public event ConnectionStateChangedEventHandler ConnectionStateChanged;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Plain auto-properties like this one raise no PropertyChanged when they change.
        /// </summary>
        public string BluetoothAddress { get; set; }

        public DateTime LastTimeConnected { get; set; }

        public bool IsInitialized
        {
            // True only for the Initialized state; every other state gives false.
            get => ConnectionState == ConnectionState.Initialized;
        }

        public ConnectionState ConnectionState
        {
            get => connectionState;
            set
            {
                // Capture the old state before SetField overwrites the field, so the event gets
                // the real transition.
                var previousState = connectionState;
                SetField(ref connectionState, value);
                // IsInitialized is derived from ConnectionState and has no setter, so its change
                // must be announced here.
                OnPropertyChanged(nameof(IsInitialized));
                // This event is raised on every assignment, even when the new state equals the old
                // one, unlike PropertyChanged, which SetField skips for an unchanged value.
                OnConnectionStateChanged(previousState, value);
            }
        }

        public string PinCode { get; set; }

        public BrivaNex.BrivaNex DeviceDriver { get; set; }

        public string MacAddress { get; set; }

        public byte[] Token { get; set; }

        /// <summary>
        /// A default DateTime means no connection has ever been recorded.
        /// </summary>
        public bool WasAlreadyConnected { get => LastTimeConnected != default; }

        public IBluetoothDataSource BluetoothDataSource { get; set; }

        public string CustomName
        {
            get { return customName; }
            set { SetField(ref customName, value); }
        }

        public string DiscoveredName
        {
            get { return discoveredName; }
            set { SetField(ref discoveredName, value); }
        }

        public bool IsSelected
        {
            get { return isSelected; }
            set { SetField(ref isSelected, value); }
        }      

        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// CallerMemberName supplies the calling property's name, so each setter passes only the
        /// field and value. It returns true only when it wrote and notified, though the setters
        /// here ignore the result.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, [CallerMemberName] string propertyName = null)
        {
            // Equal values raise nothing and return false.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }

        public static ObDevice FromEntity(ObDeviceEntity entity)
        {
            // The object initializer runs the notifying setters, but a new instance has no
            // subscribers yet. ConnectionState, DeviceDriver, MacAddress and BluetoothDataSource
            // are not copied, so ConnectionState keeps its default.
            return new ObDevice
            {
                CustomName = entity.CustomName,
                Token = entity.Token,
                BluetoothAddress = entity.BluetoothAddress,
                LastTimeConnected = DateTime.Parse(
                    entity.LastTimeConnectedAsString,
                    CultureInfo.CurrentCulture,
                    DateTimeStyles.AssumeUniversal | DateTimeStyles.AdjustToUniversal),
                DiscoveredName = entity.DiscoveredName,
                PinCode = entity.PinCode
            };
        }

        /// <summary>
        /// Handlers receive this instance as sender. Derived classes can override this to act on
        /// every state assignment.
        /// </summary>
        protected virtual void OnConnectionStateChanged(
            ConnectionState previousState,
            ConnectionState newState)
        {
            ConnectionStateChanged?.Invoke(this, previousState, newState);
        }
    }
}
