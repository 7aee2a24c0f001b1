using ScopeCommon;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>One condition of a trigger: a parameter compared with one or two values.</summary>
    public class TriggerCondition
    {
        public TriggerCondition(string id)
        {
            Id = id;
        }

        public string Id { get; }

        public bool Enabled { get; set; }

        public string ParameterDeviceName { get; set; }

        public string ParameterPath { get; set; }

        public TriggerParameterInfo TriggerParameter { get; set; }

        public EnumDataObject Type { get; set; }

        public EnumDataObject LinkType { get; set; }

        public string Value1 { get; set; }

        public string Value2 { get; set; }
    }
}
