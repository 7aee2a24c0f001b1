using System;
using Operate.Common;

namespace CommonDtmShared.Common
{
    /// <summary>What a hybrid parameter control shows of a setting parameter, with its logical address for the tooltip.</summary>
    [Serializable]
    public class HybridParameterControlInfo : SettingParamControlInfo
    {
        public string LogicalAddress { get; set; }
    }
}
