using System.Collections.Generic;
using ScopeCommon;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>The scope's whole state: both scopes, the channels and their traces, and the device they belong to.</summary>
    public interface IScopeConfiguration
    {
        string DtmId { get; }

        string UsedDevices { get; set; }

        ScopeType ActiveScopeType { get; set; }

        Scope ActiveScope { get; }

        Scope SlowScope { get; }

        Scope FastScope { get; }

        TraceDisplayType ActiveDisplayType { get; set; }

        FftSettings FftSetting { get; set; }

        bool KeepTrace { get; set; }

        List<ChannelData> ChannelLinkList { get; }

        List<TraceData> TraceDataList { get; }

        List<EnumDataObject> FmkTriggerModeList { get; }

        List<EnumDataObject> FmkTriggerConditionTypeList { get; }

        List<EnumDataObject> FmkTriggerMultiConditionLinksList { get; }

        bool ImportTrace(string fileName);

        void ReconfigureKeepTrace();

        void ResetNextActiveTrace();
    }
}
