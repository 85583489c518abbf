/*
 * Contract for the local Bluetooth adapter: it reports and changes the power state, shows an
 * enable dialog, and checks or requests location service and connect or scan permissions.
 */
using System;
using System.Threading.Tasks;
using MELTAZA.LANLEBEX.Bluetooth.Events;

namespace MELTAZA.LANLEBEX.Bluetooth
{
    public interface IBluetoothAdapterService
    {
        event EventHandler<BluetoothStateChangedEventArgs> BluetoothStateChanged;

        bool CanEnableBluetooth { get; }

        bool IsLocationServiceEnabled { get; }
        bool IsEnabled { get; }

        BluetoothAdapterState BluetoothAdapterState { get; }

        Task<bool> EnableBluetooth();

        bool DisableBluetooth();

        Task<bool> ShowBluetoothEnableDialog();

        bool HasConnectPermission { get; }
        bool HasScanPermission { get; }

        bool IsLocationServiceNeeded { get; }

        Task<bool> RequestLocationServiceAsync();

        /// <summary>
        /// The optional callback has the same type that PermissionTaskedCompletionSource stores and
        /// exposes as ShowPermissionExplanationFunction.
        /// </summary>
        Task<bool> RequestConnectPermissionAsync(Func<System.Threading.Tasks.Task<bool>> permissionBlockedFunction = null);
        Task<bool> RequestScanPermissionAsync(Func<System.Threading.Tasks.Task<bool>> permissionBlockedFunction = null);
    }
}
