using ParametersManager.Valorizations.Parameters;
using ScopeGUI.Services;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>A device parameter the scope uses, with the attribute names that map it to scope data.</summary>
    public class ParameterInfo
    {
        public ParameterInfo(string id, IParameter parameter, DeviceScopeAttributeMapping scopeMapping)
        {
            Id = id;
            Parameter = parameter;
            ScopeMapping = scopeMapping;
        }

        public string Id { get; }

        public IParameter Parameter { get; }

        public DeviceScopeAttributeMapping ScopeMapping { get; }

        public string DeviceName { get; set; }

        /// <summary>The parameter's path in its model, the one a saved scope configuration names.</summary>
        public string Path
        {
            get { return Parameter?.Path; }
        }

        public string LongLabel
        {
            get { return ParameterCaption(0); }
        }

        /// <summary>The caption line at the index (0: code, 1: label), empty when the parameter has none.</summary>
        public string ParameterCaption(int index)
        {
            string attributeId = ScopeMapping?.CaptionAttribNames.Length > index ? ScopeMapping.CaptionAttribNames[index] : null;
            return attributeId == null ? string.Empty : Parameter?.GetAttributeValue(attributeId) ?? string.Empty;
        }
    }
}
