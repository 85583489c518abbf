/*
 * Keeps a collection of channels fed by any number of registered channel providers. Registering a
 * provider subscribes to its provided and collapsed events, which add a channel to Channels if it
 * is absent or remove it if it is present. Unregistering detaches both handlers. Callers can read
 * the channels not yet accepted as a fresh list, or stop all of them together.
 */
using MELTAZA.LANLEBEX.DeviceRemoting.Annotations;
using MELTAZA.LANLEBEX.DeviceRemoting.Channel;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;

namespace MELTAZA.LANLEBEX.DeviceRemoting.ChannelContainer
{
    public class ChannelContainer : INotifyPropertyChanged
    {
        public ChannelCollection Channels { get; } = new ChannelCollection();

        public List<Channel.Channel> UnusedChannels
        {
            get
            {
                // Builds a new list on every read, so callers get a snapshot that later additions
                // or removals won't change.
                return Channels.Values.Where(x => !x.Accepted).ToList();
            }
        }

        public event PropertyChangedEventHandler PropertyChanged;

        public bool RegisterChannelProvider(IChannelProvider newChannelProvider)
        {
            var succeeded = false;
            // The Contains check keeps a provider from being subscribed twice, which would fire
            // each handler twice per event; a repeat registration returns false.
            if (!channelProvider.Contains(newChannelProvider))
            {
                channelProvider.Add(newChannelProvider);
                newChannelProvider.ChannelProvided += channelProvider_ChannelProvided;
                newChannelProvider.ChannelCollapsed += channelProvider_ChannelCollapsed;
                succeeded = true;
            }
            return succeeded;
        }

        public async void StopAllUnAcceptedChannels()
        {
            var tasks = new List<Task>();
            foreach (var channel in Channels.Values)
            {
                if (!channel.Accepted)
                {
                    // Every unaccepted channel's stop is started before any is awaited, so they
                    // run together, while accepted channels keep running.
                    tasks.Add(channel.StopAsync());
                }
            }
            await Task.WhenAll(tasks);
        }

        public bool UnregisterChannelProvider(IChannelProvider registeredChannelProvider)
        {
            var succeeded = false;
            if (channelProvider.Contains(registeredChannelProvider))
            {
                // Handlers are detached first so later events from this provider no longer change
                // Channels.
                registeredChannelProvider.ChannelProvided -= channelProvider_ChannelProvided;
                registeredChannelProvider.ChannelCollapsed -= channelProvider_ChannelCollapsed;
                channelProvider.Remove(registeredChannelProvider);
                succeeded = true;
            }
            return succeeded;
        }

        [NotifyPropertyChangedInvocator]
        protected virtual void OnPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }

        private readonly List<IChannelProvider> channelProvider = new List<IChannelProvider>();

        private void channelProvider_ChannelCollapsed(object sender, Channel.Channel channel)
        {
            // A channel that isn't held is ignored, so a repeated collapse changes nothing.
            if (Channels.Contains(channel))
            {
                Channels.Remove(channel);
            }
        }

        private void channelProvider_ChannelProvided(object sender, Channel.Channel channel)
        {
            // A repeated provided event, from the same or another provider, adds the channel only
            // once.
            if (!Channels.Contains(channel))
            {
                Channels.Add(channel);
            }
        }
    }
}
