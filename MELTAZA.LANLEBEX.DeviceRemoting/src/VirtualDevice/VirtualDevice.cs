namespace MELTAZA.LANLEBEX.DeviceRemoting.VirtualDevice
{
    public enum DeviceConnectionState
    {
        Disconnected,
        Connected
    }

    public delegate void DeviceConnectionStateChangedEventHandler(VirtualDevice sender, DeviceConnectionState state);

    /// <summary>
    /// A proxy of a remote device; DeviceConnectionStateChanged is raised on each change of its state.
    /// </summary>
    public class VirtualDevice
    {
        public event DeviceConnectionStateChangedEventHandler DeviceConnectionStateChanged;

        public DeviceConnectionState DeviceConnectionState { get; private set; }

        protected void SetDeviceConnectionState(DeviceConnectionState state)
        {
            if (DeviceConnectionState == state)
            {
                return;
            }

            DeviceConnectionState = state;
            DeviceConnectionStateChanged?.Invoke(this, state);
        }
    }
}
