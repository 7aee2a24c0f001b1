/*
 * Shared string keys for the component: attribute and parameter names such as Value and Mnemo,
 * which DtmParameterValueHandler uses to find a parameter's value and mnemo, plus model paths and
 * operation ids.
 */
using System;

namespace CommonDtmComponent
{
    public static class ModuleConstants
    {
        public const string Environment = "Environment";
        public const string DeviceStates = "DeviceStates";
        public const string ApplicativeState = "ApplicativeStates";
        /// <summary>
        /// Paths are '|'-separated segments, each made of a tag, '#' and a name. This one ends at
        /// ATB#value under PRM#Synchronized.
        /// </summary>
        public const string SynchronizedAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        internal const string CurrentDtmOperation = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation";

        internal const string RamConfiguration = "RAM";

        internal const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        internal const string ReadObjectsActionID = "ReadObjects";

        internal const string DownloadOperation = "Download";

        public const string DeviceParameters = "DeviceParameters";
        public const string ValueAttribute = "Value";
        public const string FactoryValue = "FactoryValue";
        public const string RangeChangedAttributeName = "RangeChanged";
        public const string OemConf0ValueAttribute = "OemConf0Value";
        public const string Mnemo = "Mnemo";
        public const string SaveRestoreExcludedParams = "SaveRestoreExcludedParams";
        public const string RestoreExcludeGroup = "RestoreExcludeGroup";
    }
}
