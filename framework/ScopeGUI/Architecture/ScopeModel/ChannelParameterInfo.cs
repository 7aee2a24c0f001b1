using System.Drawing;
using ParametersManager.Valorizations.Parameters;
using ScopeGUI.Services;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>A parameter a channel records, with the colour and state the channel shows it in.</summary>
    public class ChannelParameterInfo : ParameterInfo
    {
        public ChannelParameterInfo(string id, IParameter parameter, DeviceScopeAttributeMapping scopeMapping)
            : base(id, parameter, scopeMapping)
        {
        }

        public Color ChannelColor { get; set; }

        public bool ChannelEnabled { get; set; } = true;
    }
}
