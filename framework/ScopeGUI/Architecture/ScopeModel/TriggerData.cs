using System.Collections.Generic;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>A trigger: its conditions, the delay after it fires and its filter time.</summary>
    public class TriggerData
    {
        public TriggerData(params string[] conditionIds)
        {
            foreach (string id in conditionIds)
            {
                Conditions.Add(new TriggerCondition(id));
            }
        }

        public List<TriggerCondition> Conditions { get; } = new List<TriggerCondition>();

        public double Delay { get; set; }

        public double Filter { get; set; }
    }
}
