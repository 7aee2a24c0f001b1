namespace ScopeCommon
{
    using System;
    using System.Collections.ObjectModel;

    /// <summary>
    /// Holds Trigger parameter control info per Trigger parameter
    /// </summary>
    [Serializable]
    public class TriggerParamControlInfo : ParamControlInfo
    {
        /// <summary>
        /// Gets or sets the trigger list
        /// </summary>
        public TriggersList TriggerList { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Trigger is enabled or not
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets Delay
        /// </summary>
        public double Delay { get; set; }

        /// <summary>
        /// Gets or sets Filter
        /// </summary>
        public double Filter { get; set; }

        /// <summary>
        /// Gets or sets Type
        /// </summary>
        public EnumDataObject Type { get; set; }        

        /// <summary>
        /// Gets or sets Low Level
        /// </summary>
        public string LowLevel { get; set; }

        /// <summary>
        /// Gets or sets High Level
        /// </summary>
        public string HighLevel { get; set; }

        /// <summary>
        /// Gets or sets ConditionLinkWithNext
        /// </summary>
        public EnumDataObject ConditionLinkWithNext { get; set; }

        /// <summary>
        /// Gets or sets the value control type
        /// </summary>
        public ValueControlType ValueControlType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the value control is enabled.
        /// </summary>
        public bool ValueControlEnabled { get; set; }

        /// <summary>
        /// Gets or sets the enum items for process speed enumeration.
        /// </summary>
        public Collection<string> EnumItems { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter is not valid.
        /// </summary>
        public bool ControlNotValidated { get; set; }

        /// <summary>
        /// Gets or sets the DisplayValue which is shown against the parameter
        /// </summary>
        public string DisplayValue { get; set; }

        /// <summary>
        /// Gets or sets the Start Stop
        /// </summary>
        public StartStop StartStop { get; set; }

        /// <summary>
        /// Gets or sets the data type
        /// </summary>
        public TextBoxType DataType { get; set; }
    }
}
