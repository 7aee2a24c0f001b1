namespace ScopeCommon
{
    using System;

    /// <summary>
    /// Holds the Scope Control Info
    /// </summary>
    [Serializable]
    public class ScopeControlInfo
    {
        /// <summary>
        /// Gets or sets the type of scope selected
        /// </summary>
        public ScopeType SelectedScopeType { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Fast scope is supported or not
        /// </summary>
        public bool FastScopeSupported { get; set; }


        /// <summary>
        /// Gets or sets a value indicating whether the Slow scope is supported or not
        /// </summary>
        public bool SlowScopeSupported { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Capture data is supported or not
        /// </summary>
        public bool CaptureSupported { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Force trigger is supported or not
        /// </summary>
        public bool ForceTriggerSupported { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the remaining time is supported or not
        /// </summary>
        public bool SupportedRemainingRecordingTime { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the performance cursur is supported or not
        /// </summary>
        public bool PerformanceCursorSupported { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the channel is to be shown or not
        /// </summary>
        public bool ChannelVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Triggers are to be shown or not
        /// </summary>
        public bool TriggerVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Settings are to be shown or not
        /// </summary>
        public bool SettingsVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Capture data are to be shown or not
        /// </summary>
        public bool CaptureDataVisible { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether the Scope is in direct mode or not
        /// </summary>
        public bool IsDirectMode { get; set; }

        /// <summary>
        /// Gets or sets the max setting parameter
        /// </summary>
        public int MaxSettingParameter { get; set; }

        /// <summary>
        /// Gets or sets the max capture data parameter
        /// </summary>
        public int MaxCaptureParameter { get; set; }

        /// <summary>
        /// Gets or sets the max trigger parameter
        /// </summary>
        public int MaxTriggerParameter { get; set; }

        /// <summary>
        /// Gets or sets the max channel parameter
        /// </summary>
        public int MaxChannelParameter { get; set; }
    }
}
