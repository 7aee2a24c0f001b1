using ParametersManager.Valorizations.Parameters;
using ScopeGUI.Services;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>A drive setting the scope panel lets the user edit.</summary>
    public class SettingParameterInfo : ParameterInfo
    {
        public SettingParameterInfo(string id, IParameter parameter, DeviceScopeAttributeMapping scopeMapping)
            : base(id, parameter, scopeMapping)
        {
        }
    }
}
