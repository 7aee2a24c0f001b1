namespace ScopeCommon
{
    using System;

    /// <summary>
    /// Holds the channel scaling information
    /// </summary>
    [Serializable]
    public class ChannelScalingInfo
    {
        /// <summary>
        /// Gets or sets Scaling Type
        /// </summary>
        public ScalingType ScalingType { get; set; }

        /// <summary>
        /// Gets or sets Position of Zero
        /// </summary>
        public ZeroPosition ZeroPosition { get; set; } 

        /// <summary>
        /// Gets or sets a value indicating whether Channel is a Parent Channel
        /// </summary>
        public bool IsParentChannel { get; set; }

        /// <summary>
        /// Gets or sets the Id of Parent Channel
        /// </summary>
        public string ParentChannelId { get; set; }

        /// <summary>
        /// Gets or sets the Selected Channel to be scaled with
        /// </summary>
        public string SelectedChannel { get; set; }

        /// <summary>
        /// Gets or sets Minimum value of the Channel to be used as Reference value for dynamic scaling
        /// </summary>
        public double MinValue { get; set; }
  
        /// <summary>
        /// Gets or sets Maximum value of the Channel to be used as Reference value for dynamic scaling
        /// </summary>
        public double MaxValue { get; set; }

        /// <summary>
        /// Gets or sets Channel Param Control Info which holds all parameter control info for channel
        /// </summary>
        public ChannelParamControlInfo ChannelParamControlInfo { get; set; }
    }
}
