using ScopeCommon;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>The triggers of a scope: the standard and expert sets, and which one the panel shows.</summary>
    public class Triggers
    {
        public Triggers(string[] standardConditionIds, string[] expertConditionIds)
        {
            Standard = new StandardExpertTrigger(standardConditionIds);
            Expert = new StandardExpertTrigger(expertConditionIds);
        }

        public TriggerType SelectedDisplay { get; set; }

        public StandardExpertTrigger Standard { get; }

        public StandardExpertTrigger Expert { get; }
    }
}
