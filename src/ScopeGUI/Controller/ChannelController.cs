namespace ScopeGUI.Controller
{
    using System.Collections.Generic;
    using System.Linq;
    using ScopeGUI.Architecture.ScopeModel;
    using ScopeGUI.IView;
    using ScopeGUI.Services;

    /// <summary>Adds and removes the parameters the channels record, and sets how their traces are shown.</summary>
    public class ChannelController : Controller<IScopeView>
    {
        private readonly IScopeConfiguration configuration;

        public ChannelController(ScopeGUI.ScopeData.ChannelData channelData, ServiceManager servicesManager)
            : base(servicesManager)
        {
            configuration = channelData.Configuration;
        }

        public void AddParameter(ScopeCommon.ChannelParamControlInfo parameter)
        {
            SendInfoToHMI("AddChannelParameter", parameter);
        }

        /// <summary>Empties each channel of the list that records a parameter, and tells the faceplate.</summary>
        public void RemoveExistingChannels(List<ChannelInfo> channels)
        {
            for (int i = 0; i < channels.Count; i++)
            {
                if (channels[i].ChannelParamInfo != null)
                {
                    channels[i].ChannelParamInfo = null;
                    channels[i].DeviceName = null;
                    channels[i].ParameterPath = null;
                    SendInfoToHMI("RemoveChannel", configuration.ChannelLinkList[i].Id);
                }
            }
        }

        public void ResetChannelGroups()
        {
            SendInfoToHMI("ResetChannelGroups", null);
        }

        public void SetTraceDisplayMode(ScopeCommon.TraceDisplayType displayType)
        {
            configuration.ActiveDisplayType = displayType;
            SendInfoToHMI(ScopeCommon.MessageIds.Event.SetTraceDisplayType, displayType);
        }

        /// <summary>
        /// The fast scope shares its memory among the channels that record: its duration, set for
        /// all channels, grows as fewer of them record.
        /// </summary>
        public double GetFastScopeSamplingDuration()
        {
            Scope fastScope = configuration.FastScope;
            int recording = fastScope.Channels.Count(c => c.ChannelParamInfo != null);
            return recording == 0 ? fastScope.Sampling.Duration : fastScope.Sampling.Duration * fastScope.Channels.Count / recording;
        }
    }
}
