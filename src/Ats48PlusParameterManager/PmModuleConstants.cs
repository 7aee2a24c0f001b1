/*
 * Shared string constants that name models, configurations and attributes of the parameter
 * manager.
 */
namespace Ats48PlusParameterManager
{
    public static class PmModuleConstants
    {
        #region STATES
        //Device states
        public const string Environment = "Environment";

        public const string DeviceStates = "DeviceStates";
        public const string ApplicativeState = "ApplicativeStates";
        /// <summary>
        /// This is the same path DeviceFunctionsHandler writes out as a literal for its
        /// synchronization subscription; editing this constant does not change that subscription.
        /// </summary>
        public const string SynchronizedAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";



        /// <summary>
        /// PrmFileTransferFunctionHandler and SecurityFunctionHandler pass this model name as a
        /// literal rather than through this constant.
        /// </summary>
        public const string DeviceParameters = "DeviceParameters";
        public const string ValueAttribute = "Value";
        public const string FactoryValue = "FactoryValue";
        public const string RangeChangedAttributeName = "RangeChanged";
        public const string OemConf0ValueAttribute = "OemConf0Value";
        public const string Mnemo = "Mnemo";
        public const string SaveRestoreExcludedParams = "SaveRestoreExcludedParams";
        public const string RestoreExcludeGroup = "RestoreExcludeGroup";
        #endregion
    }
}
