/*
 * Names the stages of a device connection, from Disconnected to Initialized.
 */
namespace Vienna.Core.Enumerations
{
    public enum ConnectionState
    {
        Disconnected,
        Disconnecting,
        Connecting,
        Authenticating,
        Initializing,
        Initialized
    }
}
