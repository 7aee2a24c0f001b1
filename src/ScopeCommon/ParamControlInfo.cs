namespace ScopeCommon
{
    using System;

    /// <summary>
    /// Holds the Param control info
    /// </summary>
    [Serializable]
    public class ParamControlInfo
    {
        /// <summary>
        /// Gets or sets the DeviceName
        /// </summary>
        public string DeviceName { get; set; }

        /// <summary>
        /// Gets or sets the path
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// Gets or sets the code
        /// </summary>
        public string Code { get; set; }

        /// <summary>
        /// Gets or sets the label
        /// </summary>
        public string LongLabel { get; set; }

        /// <summary>
        /// Gets or sets the value
        /// </summary>
        public string Value { get; set; }

        /// <summary>
        /// Gets or sets the original value
        /// </summary>
        public string RawValue { get; set; }

        /// <summary>
        /// Gets or sets the tool tip
        /// </summary>
        public string Tooltip { get; set; }

        /// <summary>
        /// Gets or sets the unit
        /// </summary>
        public string Unit { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the parameter is modified
        /// </summary>
        public bool Modified { get; set; }
    }
}
