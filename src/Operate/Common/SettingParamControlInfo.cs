using System;
using System.Collections.ObjectModel;

namespace Operate.Common
{
    /// <summary>
    /// Store setting parameter control information to display in view
    /// </summary>
    [Serializable]
    public class SettingParamControlInfo : ParamControlInfo
    {
        /// <summary>
        /// Type of value control
        /// </summary>
        public ValueControlType ValueControlType { get; set; }

        /// <summary>
        /// Gets or sets Value Control Enabled Status
        /// control will not be enabled for FS, DV and CVO0 type of parameter
        /// </summary>
        public bool ValueControlEnabled { get; set; }

        /// <summary>
        /// List of possible setting parameter items for enum type
        /// </summary>
        public Collection<String> EnumItems { get; set; }

        /// <summary>
        /// Gets or sets ControlNotValidated to define the current control is validated or not 
        /// </summary>
        public bool ControlNotValidated { get; set; }

        /// <summary>
        /// Gets or sets SafetyValidated to define the current control value is safe or not
        /// </summary>
        public bool SafetyValidated { get; set; }
    }
}
