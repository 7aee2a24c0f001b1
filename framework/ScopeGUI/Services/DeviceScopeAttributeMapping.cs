using ScopeCommon;

namespace ScopeGUI.Services
{
    /// <summary>The attributes of the device's parameters the scope reads: captions, the edited value, and the mark of each scope.</summary>
    public class DeviceScopeAttributeMapping
    {
        public string[] CaptionAttribNames { get; set; } = new string[0];

        public string EditParamAttribName { get; set; }

        public string SlowScopeAttribName { get; set; }

        public string FastScopeAttribName { get; set; }

        /// <summary>The attribute that marks a parameter the scope of this type may use; null when any parameter may.</summary>
        public string ScopeAttribName(ScopeType scopeType)
        {
            return scopeType == ScopeType.Fast ? FastScopeAttribName : SlowScopeAttribName;
        }
    }
}
