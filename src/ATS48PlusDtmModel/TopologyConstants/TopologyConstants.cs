/*
 * Central constants for topology handling: string keys for rule contexts and actions, a
 * single-instance count, identifier strings for three communication slot types, and parameter
 * paths. Values are compared as exact text, so editing one breaks every caller or data entry that
 * still uses the old string. Parameter paths come in two forms: short names with a Drive_ or OB1_
 * prefix, and a fully segmented MDL#…|CFG#…|ATB#… path laid out like the one OptionBoardManager
 * builds.
 */
namespace ATS48PlusDtmModel.TopologyConstants {
    public static class TopologyConstants {

        /// <summary>
        /// The value differs from the constant name, so any lookup by value sees GetDeviceName.
        /// </summary>
        public const string UpdateDeviceName = "GetDeviceName";
        public const string ResetTopologyRuleContext = "ResetTopologyRuleContext";
        public const string FirmwareVersionRuleContext = "FirmwareVersionRuleContext";
        public const string ReferenceRuleContext = "ReferenceRuleContext";
        public const string MaxCurrentRuleContext = "MaxCurrentRuleContext";
        public const string OptionBoardRuleContext = "OptionBoardRuleContext";
        public const int SingleInstance = 1;
        public const string SetControlParameterStatus = "ControlParameterStatus";
        public const string CreateTopologyBtnStateMgmt = "CreateTopologyBtnStateMgmt";
        public const string SearchReferenceRuleContext = "SearchReferenceRuleContext";
        public const string GetSingleEntryPointStatus = "GetSingleEntryPointStatus";
        public const string GetListOfValuesForOb1 = "GetListOfValuesForOb1";
        public const string IsCommunicationProtocolExists = "IsCommunicationProtocolExists";
        public const string UpdateValueToModel = "UpdateValueToModel";
        public const string UpdateLabelForModifyTopology = "UpdateLabelForModifyTopology";
        public const string ShowPartialFactorySettingSafetyDialogue = "ShowPartialFactorySettingSafetyDialogue";

        // Ethernet,ModbusTcp,CanOpen SLOT GUIDS.
        public const string EthernetIpId = "6cd80f51-019d-4e60-aeac-b10144943b4b";
        public const string ModbusTcpId = "59629a41-285f-11db-a98b-0800200c9a66";
        public const string CanOpenId = "5ACF9421-8950-4D76-845D-0DBA019A4944";

        // parameters path.
        public const string ReferencePath = "Drive_Reference";
        /// <summary>
        /// The spaces are part of these path values and must match exactly.
        /// </summary>
        public const string NominalCurrentPath = "Drive_Nominal Current";
        public const string SupplyVoltagePath = "Drive_Supply Voltage";
        public const string Ob1ReferencePath = "OB1_Reference";
        public const string Ob1NamePath = "OB1_Name";
        public const string DeviceNamePath = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";
    }
}
