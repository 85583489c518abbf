using System.Collections.Generic;

namespace MELTAZA.LANLEBEX.DeviceRemoting.Channel
{
    public class ChannelCollection
    {
        private readonly List<Channel> channels = new List<Channel>();

        /// <summary>
        /// A copy, so the collection may change while a caller walks it.
        /// </summary>
        public IEnumerable<Channel> Values => channels.ToArray();

        public bool Contains(Channel channel)
        {
            return channels.Contains(channel);
        }

        public void Add(Channel channel)
        {
            channels.Add(channel);
        }

        public bool Remove(Channel channel)
        {
            return channels.Remove(channel);
        }
    }
}
