namespace ScopeCommon
{
    /// <summary>
    /// Scope Service object constants.
    /// </summary>
    public static class ScopeFunctionServiceConstants
    {
        /// <summary>
        /// Defines Slow Scope Service Object.
        /// </summary>
        public const string ScopeSlowService = "ScopeSlowService";
        
        /// <summary>
        /// Defines Fast Scope Service Object.
        /// </summary>
        public const string ScopeFastService = "ScopeFastService";
        
        /// <summary>
        /// Defines Import Service Object.
        /// </summary>
        public const string ScopeImportService = "ScopeImportService";

        /// <summary>
        /// Defines Export Service Object
        /// </summary>
        public const string ScopeExportService = "ScopeExportService";
        
        /// <summary>
        /// Defines Scope Channel Service Object.
        /// </summary>
        public const string ScopeChannelService = "ScopeChannelService";

        /// <summary>
        /// Defines Scope Sampling Service Object.
        /// </summary>
        public const string ScopeSamplingService = "ScopeSamplingService";

        /// <summary>
        /// Defines Scope Trigger Service Object.
        /// </summary>
        public const string ScopeTriggerService = "ScopeTriggerService";

        /// <summary>
        /// Defines Scope Parameter Settings Service Object.
        /// </summary>
        public const string ScopeParameterSettingsService = "ScopeParameterSettingsService";

        /// <summary>
        /// Defines Scope Capture Data Service Object.
        /// </summary>
        public const string ScopeCaptureDataService = "ScopeCaptureDataService";

        /// <summary>
        /// Defines Scope Save Configuration Service Object.
        /// </summary>
        public const string ScopeSaveConfigurationService = "ScopeSaveConfigurationService";

        /// <summary>
        /// Defines Scope Open Configuration Service Object.
        /// </summary>
        public const string ScopeOpenConfigurationService = "ScopeOpenConfigurationService";

        /// <summary>   
        /// Defines Scope AddTraceComment Service Object.
        /// </summary>
        public const string ScopeAddTraceCommentService = "ScopeAddTraceCommentService";

        /// <summary>
        /// Defines Scope Copy Trace Image Service Object.
        /// </summary>
        public const string ScopeCopyTraceImageService = "ScopeCopyTraceImageService";

        /// <summary>
        /// Defines Scope FFT Configuration Service Object.
        /// </summary>
        public const string ScopeFFTConfigurationService = "ScopeFFTConfigurationService";

        /// <summary>
        /// Defines Scope Oscilloscope Service Object.
        /// </summary>
        public const string ScopeOscilloscope = "Oscilloscope";
    }
}
