// ReSharper disable once CheckNamespace
namespace AtsOptimumParameterManager
{
    /// <summary>
    /// Shared names and identifier strings used as keys when looking up models, attributes and
    /// protocols in the parameters manager.
    /// </summary>
    public static class PmModuleConstants
    {
        public const string DeviceParameters = "DeviceParameters";
        public const string ApplicativeState = "ApplicativeStates";
        public const string DeviceStates     = "DeviceStates";
        public const string Mnemo            = "Mnemo";
        public const string ValueAttribute   = "Value";
        public const string OemConf0ValueAttribute = "OemConf0Value";
        public const string FactoryValue     = "FactoryValue";
        public const string mbSerialProtocolId = "59629A40-285F-11DB-A98B-0800200C9A66";
        /// <summary>
        /// Compared case-insensitively with the current communication protocol in
        /// UpdateCurrentProtocol, where a match sets DriveProtocol to "Modbus"; eipProtocolId
        /// selects "EthernetIP" the same way.
        /// </summary>
        public const string mbTcpProtocolId  = "59629A41-285F-11DB-A98B-0800200C9A66";
        public const string eipProtocolId    = "6CD80F51-019D-4E60-AEAC-B10144943B4B";
    }
}
