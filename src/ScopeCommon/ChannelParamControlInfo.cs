namespace ScopeCommon
{
    using System;
    using System.Drawing;

    /// <summary>
    /// Holds channel parameter control info per channel parameter
    /// </summary>
    [Serializable]
    public class ChannelParamControlInfo : ParamControlInfo
    {
        /// <summary>
        /// Gets or sets Color.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Enabled.
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Y-Axis inverted.
        /// </summary>
        public bool YAxisInverted { get; set; }
    }
}
