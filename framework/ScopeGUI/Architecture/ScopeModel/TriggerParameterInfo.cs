using ParametersManager.Valorizations.Parameters;
using ScopeGUI.Services;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>A parameter a trigger condition watches.</summary>
    public class TriggerParameterInfo : ParameterInfo
    {
        public TriggerParameterInfo(string id, IParameter parameter, DeviceScopeAttributeMapping scopeMapping)
            : base(id, parameter, scopeMapping)
        {
        }
    }
}
