using System.Collections.Generic;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>A channel of the scope faceplate with the traces it keeps; ActiveTrace counts the traces in use.</summary>
    public class ChannelData
    {
        public ChannelData(string id)
        {
            Id = id;
            Traces = new List<TraceData>();
        }

        public string Id { get; }

        public int ActiveTrace { get; set; }

        public ChannelParameterInfo ChannelParamInfo { get; set; }

        public List<TraceData> Traces { get; }
    }
}
