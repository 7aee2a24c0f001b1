using System.Collections.Generic;

namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>The parameters captured with a recording, and those a saved configuration names, as comma separated lists.</summary>
    public class CaptureData
    {
        public bool CaptureEnable { get; set; }

        public List<ParameterInfo> ParametersList { get; } = new List<ParameterInfo>();

        public string ModelParameterDeviceNamesList { get; set; }

        public string ModelParametersList { get; set; }

        public string ModelParametersValues { get; set; }
    }
}
