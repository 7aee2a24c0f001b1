using System;

namespace Operate.Common
{
    /// <summary>
    /// Store monitoring parameter control information to display in view
    /// </summary>
    [Serializable]
    public class MonitoringParamControlInfo : ParamControlInfo
    {
        /// <summary>
        /// Unit the user picked for display, which may differ from the base Unit.
        /// </summary>
        public String SelectedUnit { get; set; }

        public bool UnitChangeSupported { get; set; }
    }
}
