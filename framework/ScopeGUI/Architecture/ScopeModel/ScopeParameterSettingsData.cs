using System.Collections.Generic;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>The drive settings a scope shows, and those a saved configuration names, as comma separated lists.</summary>
    public class ScopeParameterSettingsData
    {
        public List<ParameterInfo> ParameterList { get; } = new List<ParameterInfo>();

        public string ModelParameterDeviceNamesList { get; set; }

        public string ModelParametersList { get; set; }

        public string ModelParametersValues { get; set; }
    }
}
