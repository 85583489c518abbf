/*
 * Models a Bluetooth device as a virtual data source, adding address, bond and connection state,
 * bond-change and bytes-sent events, and a logging switch.
 */
using System;
using MELTAZA.LANLEBEX.Bluetooth.Events;
using MELTAZA.LANLEBEX.DeviceRemoting;

namespace MELTAZA.LANLEBEX.Bluetooth
{
    /// <summary>
    /// The byte count is passed apart from the array.
    /// </summary>
    public delegate void BytesSentEventHandler(IVirtualDataSource sender, byte[] bytes, uint uiSize);

    public interface IBluetoothDataSource : IVirtualDataSource
    {
        event EventHandler<DeviceBondStateChangedEventArgs> BluetoothBondingStateChanged;

        event BytesSentEventHandler BytesSent;

        string Address { get; set; }

        BluetoothBondState BluetoothBondState { get; }

        BluetoothDataType ConnectionType { get; }

        bool DualCapable { get; }

        bool LogCommunication { get; set; }

        DataSourceStatus Status { get; }
    }
}
