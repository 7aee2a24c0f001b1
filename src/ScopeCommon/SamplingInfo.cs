namespace ScopeCommon
{
    using System;
    using System.Collections.Generic;

    /// <summary>
    /// Holds the Sampling Info
    /// </summary>
    [Serializable]
    public class SamplingInfo
    {
        /// <summary>
        /// Gets or sets Supported Durations as defined in Config for Sampling.
        /// </summary>
        public List<RateDuration> SupportedDurations { get; set; }

        /// <summary>
        /// Gets or sets Supported Rates as defined in Config for Sampling.
        /// </summary>
        public List<RateDuration> SupportedRates { get; set; }

        /// <summary>
        /// Gets or sets Preset Rates as defined in Config for Sampling.
        /// </summary>
        public List<Preset> SupportedPresetRates { get; set; }

        /// <summary>
        /// Gets or sets Rate-Duration-Configuration as defined in Config for Sampling.
        /// </summary>
        public List<Rdc> SupportedRdc { get; set; }
    }
}
