using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.DeviceRemoting
{
    public enum DataSourceStatus
    {
        Disconnected,
        ConnectPending,
        Connected,
        ConnectFailed
    }

    /// <summary>
    /// Only the first uiSize bytes are valid; the array may be reused by the next read.
    /// </summary>
    public delegate void BytesReceivedEventHandler(IVirtualDataSource sender, byte[] bytes, uint uiSize);

    public delegate void StatusChangedEventHandler(IVirtualDataSource sender, DataSourceStatus status);

    /// <summary>
    /// A byte-stream transport to one device (for example a serial Bluetooth link).
    /// </summary>
    public interface IVirtualDataSource
    {
        event BytesReceivedEventHandler BytesReceived;

        event StatusChangedEventHandler StatusChanged;

        string Name { get; set; }

        DataSourceStatus Status { get; }

        void SendBytes(byte[] bytes, uint uiSize);

        /// <summary>
        /// Completes once the source is Connected; faults when the connection fails.
        /// </summary>
        Task StartAsync();

        Task StopAsync();
    }
}
