namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>A channel slot of a scope: the parameter it records, if any.</summary>
    public class ChannelInfo
    {
        public string DeviceName { get; set; }

        public string ParameterPath { get; set; }

        public ChannelParameterInfo ChannelParamInfo { get; set; }
    }
}
