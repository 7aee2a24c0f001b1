using System.Collections.Generic;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>One scope of the device (slow or fast): its sampling, channels, triggers, settings and capture.</summary>
    public class Scope
    {
        public Scope(int channelCount, string[] standardConditionIds, string[] expertConditionIds)
        {
            for (int i = 0; i < channelCount; i++)
            {
                Channels.Add(new ChannelInfo());
            }
            Triggers = new Triggers(standardConditionIds, expertConditionIds);
        }

        public SamplingData Sampling { get; } = new SamplingData();

        public List<ChannelInfo> Channels { get; } = new List<ChannelInfo>();

        public Triggers Triggers { get; }

        public ScopeParameterSettingsData SettingsData { get; } = new ScopeParameterSettingsData();

        public CaptureData Capture { get; } = new CaptureData();
    }
}
