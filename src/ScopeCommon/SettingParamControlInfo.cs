namespace ScopeCommon
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Holds setting parameter control info per setting parameter
    /// </summary>
    [Serializable]
    public class SettingParamControlInfo : ParamControlInfo
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingParamControlInfo"/> class.
        /// </summary>
        public SettingParamControlInfo()
        {
            // The value control starts enabled; the other flags keep their default false, and
            // EnumItems stays null until set.
            this.ValueControlEnabled = true;
        }

        /// <summary>
        /// Gets or sets ValueControlType
        /// </summary>
        public ValueControlType ValueControlType { get; set; }

        /// <summary>
        /// Gets or sets ValueControlEnabled
        /// </summary>
        public bool ValueControlEnabled { get; set; }

        /// <summary>
        /// Gets or sets EnumItems
        /// </summary>
        public Collection<string> EnumItems { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether ControlNotValidated
        /// </summary>
        public bool ControlNotValidated { get; set; }

        /// <summary>
        /// Gets or sets DisplayValue
        /// </summary>
        public string DisplayValue { get; set; }
    }
}
