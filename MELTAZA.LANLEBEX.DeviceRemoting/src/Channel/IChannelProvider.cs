namespace MELTAZA.LANLEBEX.DeviceRemoting.Channel
{
    public delegate void ChannelEventHandler(object sender, Channel channel);

    /// <summary>
    /// Reports channels as their transports come up (ChannelProvided) and go away (ChannelCollapsed).
    /// </summary>
    public interface IChannelProvider
    {
        event ChannelEventHandler ChannelProvided;

        event ChannelEventHandler ChannelCollapsed;
    }
}
