namespace ATVK2SystemServices.Properties
{
    /// <summary>
    /// These are the element paths and node names used to look up drive parameters; they must match
    /// the names used in the parameter model files.
    /// </summary>
    internal class ServicesConstants
    {
        /// <summary>
        ///     Path of the DeviceModule.CD.ParameterModel file
        /// </summary>
        internal const string DeviceModuleElementId = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        /// <summary>
        /// Nodename of DeviceModule.CD.ParameterModel
        /// </summary>
        internal const string DeviceParameters = "DeviceParameters";

        /// <summary>
        /// EtherNet/IP - ModbusTCP Xpath of DeviceModule.CD.ParameterModel
        /// </summary>
        internal const string EtherNetIpModbusTcp = "EtherNet/IP - ModbusTCP";

        /// <summary>
       /// Attachment point to get path of PROFINET Xpath of DeviceModule.CD.ParameterModel file
       /// </summary>
        internal const string Profinet = "PROFINET";

        /// <summary>
        /// Attachment point to get path of BACnet/IP Xpath of DeviceModule.CD.ParameterModel file
        /// </summary>
        public const string BACnetIP = "BACnet/IP";

        /// <summary>
        /// Attribute value
        /// </summary>
        internal const string ValueAttribute = "Value";

        /// <summary>
        /// Current DTM operation path
        /// </summary>
        internal const string CurrentDtmOperation = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation";

    }
}
