using System.Collections;
using System.Collections.Generic;
using Jigfdt.Fdt100;

namespace TechnologicalKernel.Communication
{
    /// <summary>The process channels of all protocols, by channel path, as the frame reads them.</summary>
    internal class ChannelCollection : IFdtChannelCollection
    {
        private readonly Dictionary<string, IFdtChannel> channels = new Dictionary<string, IFdtChannel>();

        public int Count
        {
            get { return this.channels.Count; }
        }

        public IFdtChannel this[string channelPath]
        {
            get
            {
                IFdtChannel channel;
                return this.channels.TryGetValue(channelPath, out channel) ? channel : null;
            }
        }

        /// <summary>Adds a protocol's channels; a path already held keeps its first channel.</summary>
        public void AddRange(IDictionary<string, IFdtChannel> protocolChannels)
        {
            foreach (KeyValuePair<string, IFdtChannel> channel in protocolChannels)
            {
                if (!this.channels.ContainsKey(channel.Key))
                {
                    this.channels.Add(channel.Key, channel.Value);
                }
            }
        }

        public IEnumerator GetEnumerator()
        {
            return this.channels.Values.GetEnumerator();
        }
    }
}
