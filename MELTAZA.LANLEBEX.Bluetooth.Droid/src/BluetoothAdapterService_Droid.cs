using Android;
using Android.App;
using Android.Bluetooth;
using Android.Content;
using Android.Content.PM;
using Android.Locations;
using Android.OS;
using Android.Provider;
using MELTAZA.LANLEBEX.Bluetooth.Events;
using System;
using System.Linq;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.Bluetooth.Droid
{
    /// <summary>
    /// Adapter state and the runtime permissions for scanning and connecting. Requests go through
    /// the activity, whose result callbacks are forwarded to OnActivityResult and
    /// OnRequestPermissionsResultCallback.
    /// </summary>
    public class BluetoothAdapterService_Droid : IBluetoothAdapterService
    {
        private const int RequestEnableBluetoothCode = 4711;
        private const int RequestScanPermissionCode = 4712;
        private const int RequestConnectPermissionCode = 4713;
        /// <summary>
        /// A denial that comes back faster than a user could answer means Android showed no dialog,
        /// i.e. the permission was denied for good.
        /// </summary>
        private const long PermissionBlockedMilliseconds = 300;

        private readonly Activity activity;
        private readonly BluetoothAdapter adapter = BluetoothAdapter.DefaultAdapter;
        private readonly BluetoothBroadcastReceiver receiver = new BluetoothBroadcastReceiver();
        private TaskCompletionSource<bool> enableRequest;
        private PermissionTaskedCompletionSource<bool> scanPermissionRequest;
        private PermissionTaskedCompletionSource<bool> connectPermissionRequest;

        public BluetoothAdapterService_Droid(Activity activity)
        {
            this.activity = activity;
            receiver.AdapterStateChanged += (s, e) => BluetoothStateChanged?.Invoke(this, e);
            receiver.RegisterReceiver();
        }

        public event EventHandler<BluetoothStateChangedEventArgs> BluetoothStateChanged;

        public bool CanEnableBluetooth => adapter != null;

        public bool IsLocationServiceEnabled
        {
            get
            {
                var locationManager = (LocationManager)activity.GetSystemService(Context.LocationService);
                return locationManager.IsProviderEnabled(LocationManager.GpsProvider) || locationManager.IsProviderEnabled(LocationManager.NetworkProvider);
            }
        }

        public bool IsEnabled => adapter?.IsEnabled == true;

        public BluetoothAdapterState BluetoothAdapterState =>
            adapter == null ? BluetoothAdapterState.Unknown : adapter.IsEnabled ? BluetoothAdapterState.PoweredOn : BluetoothAdapterState.PoweredOff;

        // From Android 12 on, scanning and connecting have their own permissions; before, scanning
        // needed the location permission and the location service.
        public bool IsLocationServiceNeeded => Build.VERSION.SdkInt < BuildVersionCodes.S;

        public bool HasConnectPermission => IsLocationServiceNeeded || IsGranted(Manifest.Permission.BluetoothConnect);

        public bool HasScanPermission => IsGranted(ScanPermissions);

        private string[] ScanPermissions => IsLocationServiceNeeded
            ? new[] { Manifest.Permission.AccessFineLocation }
            : new[] { Manifest.Permission.BluetoothScan, Manifest.Permission.BluetoothConnect };

        public Task<bool> EnableBluetooth() => Task.FromResult(adapter.Enable());

        public bool DisableBluetooth() => adapter.Disable();

        /// <summary>Asks the user to turn Bluetooth on; true when it was turned on.</summary>
        public Task<bool> ShowBluetoothEnableDialog()
        {
            if (IsEnabled)
                return Task.FromResult(true);
            enableRequest = new TaskCompletionSource<bool>();
            activity.StartActivityForResult(new Intent(BluetoothAdapter.ActionRequestEnable), RequestEnableBluetoothCode);
            return enableRequest.Task;
        }

        public Task<bool> RequestLocationServiceAsync()
        {
            if (!IsLocationServiceEnabled)
                activity.StartActivity(new Intent(Settings.ActionLocationSourceSettings));
            return Task.FromResult(IsLocationServiceEnabled);
        }

        public Task<bool> RequestConnectPermissionAsync(Func<Task<bool>> permissionBlockedFunction = null)
        {
            if (HasConnectPermission)
                return Task.FromResult(true);
            connectPermissionRequest = RequestPermissions(new[] { Manifest.Permission.BluetoothConnect }, RequestConnectPermissionCode, permissionBlockedFunction);
            return connectPermissionRequest.Task;
        }

        public Task<bool> RequestScanPermissionAsync(Func<Task<bool>> permissionBlockedFunction = null)
        {
            if (HasScanPermission)
                return Task.FromResult(true);
            scanPermissionRequest = RequestPermissions(ScanPermissions, RequestScanPermissionCode, permissionBlockedFunction);
            return scanPermissionRequest.Task;
        }

        public void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == RequestEnableBluetoothCode)
                enableRequest?.TrySetResult(resultCode == Result.Ok);
        }

        public void OnRequestPermissionsResultCallback(int requestCode, string[] permissions, Permission[] grantResults)
        {
            if (requestCode == RequestScanPermissionCode)
                CompletePermissionRequest(scanPermissionRequest, grantResults);
            else if (requestCode == RequestConnectPermissionCode)
                CompletePermissionRequest(connectPermissionRequest, grantResults);
        }

        private PermissionTaskedCompletionSource<bool> RequestPermissions(string[] permissions, int requestCode, Func<Task<bool>> permissionBlockedFunction)
        {
            var request = new PermissionTaskedCompletionSource<bool>(permissionBlockedFunction);
            request.StartTimer();
            activity.RequestPermissions(permissions, requestCode);
            return request;
        }

        /// <summary>
        /// When the permission is blocked, the caller's explanation is shown; if the user agrees,
        /// the app settings are opened, where the permission can be granted.
        /// </summary>
        private async void CompletePermissionRequest(PermissionTaskedCompletionSource<bool> request, Permission[] grantResults)
        {
            if (request == null || request.Task.IsCompleted)
                return;
            request.StopTimer();
            var granted = grantResults.Length > 0 && grantResults.All(r => r == Permission.Granted);
            if (!granted && request.ElapsedMilliseconds < PermissionBlockedMilliseconds && request.ShowPermissionExplanationFunction != null
                && await request.ShowPermissionExplanationFunction())
            {
                activity.StartActivity(new Intent(Settings.ActionApplicationDetailsSettings, Android.Net.Uri.Parse("package:" + activity.PackageName)));
            }
            request.TrySetResult(granted);
        }

        private bool IsGranted(params string[] permissions) => permissions.All(p => activity.CheckSelfPermission(p) == Permission.Granted);
    }
}
