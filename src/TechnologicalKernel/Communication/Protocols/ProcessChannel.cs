using Jigfdt.Fdt100;

namespace TechnologicalKernel.Communication.Protocols
{
    /// <summary>A process channel of a protocol, as the frame reads it: its path and its basic parameters.</summary>
    internal class ProcessChannel : IFdtChannel
    {
        private readonly string channelId;
        private readonly IProtocolConvertor convertor;

        public ProcessChannel(string channelId, IProtocolConvertor convertor)
        {
            this.channelId = channelId;
            this.convertor = convertor;
        }

        public string GetChannelPath()
        {
            return this.channelId;
        }

        public string GetChannelParameters(string parameterPath)
        {
            return this.convertor.GetBasicChannelParameter(this.channelId);
        }
    }
}
