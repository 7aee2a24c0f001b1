namespace ScopeCommon
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;

    /// <summary>
    /// Holds trace control info for each trace
    /// </summary>
    [Serializable]
    public class TraceControlInfo : ParamControlInfo
    {
        /// <summary>
        /// Gets or sets Trace Id.
        /// </summary>
        public string TraceId { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Selected/Not
        /// </summary>
        public bool Selected { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether Trace Enabled/Disabled
        /// </summary>
        public bool Enabled { get; set; }

        /// <summary>
        /// Gets or sets comments to the Trace.
        /// </summary>
        public string Comments { get; set; }

        /// <summary>
        /// Gets or sets the channel id of the Trace.
        /// </summary>
        public string ChannelId { get; set; }

        /// <summary>
        /// Gets or sets color information for the Trace.
        /// </summary>
        public Color Color { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Y-Axis inverted or not
        /// </summary>
        public bool YAxisInverted { get; set; }

        /// <summary>
        /// Gets or sets DisplayText
        /// </summary>
        public string DisplayText { get; set; }

        /// <summary>
        /// Gets or sets AxisLabelX
        /// </summary>
        public string AxisLabelX { get; set; }

        /// <summary>
        /// Gets or sets AxisLabelY
        /// </summary>
        public string AxisLabelY { get; set; }

        /// <summary>
        /// Gets or sets TraceType
        /// </summary>
        public TraceType Type { get; set; }

        /// <summary>
        /// Gets or sets Data
        /// </summary>
        public Dictionary<double, double> Data { get; set; }

        /// <summary>
        /// Gets or sets the previous active trace
        /// </summary>
        public int OldActioveTrace { get; set; }

        /// <summary>
        /// Gets or sets the current active trace
        /// </summary>
        public int ActiveTrace { get; set; }

        /// <summary>
        /// Gets or sets the trace id
        /// </summary>
        public string TraceId1 { get; set; }

        /// <summary>
        /// Gets or sets the trace id
        /// </summary>
        public string TraceId2 { get; set; }

        /// <summary>
        /// Gets or sets the trace id
        /// </summary>
        public string TraceId3 { get; set; }

        /// <summary>
        /// Gets or sets the trace id
        /// </summary>
        public string TraceId4 { get; set; }

        /// <summary>
        /// Gets or sets the trace age
        /// </summary>
        public int Age { get; set; }

        /// <summary>
        /// Gets or sets the Channel scaling info
        /// </summary>
        public ChannelScalingInfo ChannelScalingInfo { get; set; }
    }
}
