namespace ScopeCommon
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Holds the Trigger definitions from Config
    /// </summary>
    [Serializable]
    public class TriggerConfigData
    {
        /// <summary>
        /// Gets or sets the supported delays
        /// </summary>
        public List<RateDuration> SupportedDelays { get; set; }

        /// <summary>
        /// Gets or sets the enumeration of the trigger
        /// </summary>
        public List<EnumDataObject> FmkTriggerViewsList { get; set; }

        /// <summary>
        /// Gets or sets the supported filters
        /// </summary>
        public List<RateDuration> SupportedFilters { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether multi trigger is suppored or not
        /// </summary>
        public bool MultiTriggerSupported { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether performance cursor is suppored or not
        /// </summary>
        public bool PerformanceCursorSupported { get; set; }

        /// <summary>
        /// Gets or sets the supported modes
        /// </summary>
        public List<EnumDataObject> SupportedModes { get; set; }

        /// <summary>
        /// Gets or sets the supported types
        /// </summary>
        public List<EnumDataObject> SupportedTypes { get; set; }

        /// <summary>
        /// Gets or sets the supported trigger conditions
        /// </summary>
        public List<EnumDataObject> SupportedTriggerConditions { get; set; }

        /// <summary>
        /// Gets or sets the selected display type
        /// </summary>
        public TriggerType SelectedDisplay { get; set; }

        /// <summary>
        /// Gets or sets the enumeration of the trigger mode
        /// </summary>
        public EnumDataObject Mode { get; set; }

        /// <summary>
        /// Gets or sets the selected trigger Delay
        /// </summary>
        public double SelectedTriggerDelay { get; set; }

        /// <summary>
        /// Gets or sets the selected trigger Filter
        /// </summary>
        public double SelectedTriggerFilter { get; set; }
    }
}
