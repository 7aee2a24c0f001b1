using ParametersManager.Valorizations.Parameters;
using ScopeGUI.Services;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>A parameter whose value is captured with each recording.</summary>
    public class CaptureDataParameterInfo : ParameterInfo
    {
        public CaptureDataParameterInfo(string id, IParameter parameter, DeviceScopeAttributeMapping scopeMapping)
            : base(id, parameter, scopeMapping)
        {
        }

        public string CaptureValue { get; set; }
    }
}
