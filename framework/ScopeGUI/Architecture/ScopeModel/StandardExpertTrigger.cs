using System.Collections.Generic;
using ScopeCommon;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>The standard or expert trigger set of a scope: its mode and its two triggers (start, stop).</summary>
    public class StandardExpertTrigger
    {
        public StandardExpertTrigger(params string[] conditionIds)
        {
            TriggerList = new List<TriggerData> { new TriggerData(conditionIds), new TriggerData(conditionIds) };
        }

        public EnumDataObject Mode { get; set; }

        public List<TriggerData> TriggerList { get; }
    }
}
