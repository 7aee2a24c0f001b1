namespace AtsBasicParameterManager
{
    /// <summary>
    /// Provides a list of constants used in the AtsBasicParameterManager code. 
    /// </summary>
    public static class PmModuleConstants
    {
        /// <summary>
        /// Environment getelement name.
        /// </summary>
        public const string Environment = "Environment";

        /// <summary>
        /// States getelement name.
        /// </summary>
        public const string DeviceStates = "DeviceStates";

        /// <summary>
        /// Applicaatie State that contains all states elements managed by the ApplicativeStates handler.
        /// </summary>
        public const string ApplicativeState = "ApplicativeStates";

        /// <summary>
        /// SynchronizedAttributePath
        /// </summary>
        public const string SynchronizedAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        /// <summary>
        /// DeviceParameters getelement name.
		/// </summary>
        public const string DeviceParameters = "DeviceParameters";

        /// <summary>
        /// Value getelement name.
		/// </summary>
        public const string ValueAttribute = "Value";

        /// <summary>
        /// Factory value getelement name.
        /// </summary>
        public const string FactoryValue = "FactoryValue";

        /// <summary>
        /// RangeChanged getelement name.
        /// </summary>
        public const string RangeChangedAttributeName = "RangeChanged";

        /// <summary>
        /// OemConf0 getelement name.
        /// </summary>
        public const string OemConf0ValueAttribute = "OemConf0Value";

        /// <summary>
        /// Mnemo getelement name.
        /// </summary>
        public const string Mnemo = "Mnemo";

        /// <summary>
        /// Save restore excluded parameters getelement name.
        /// </summary>
        public const string SaveRestoreExcludedParams = "SaveRestoreExcludedParams";

        /// <summary>
        /// Name of the restore excluded group.
        /// </summary>
        public const string RestoreExcludeGroup = "RestoreExcludeGroup";
    }
}
