/*
 * Shared string keys and data paths for the topology feature: rule-context names, UI and model
 * action keys, three drive parameter paths and a device-name path, plus the instance count
 * SingleInstance.
 */
namespace AtsBasicDtmModel.TopologyConstants
{
    public static class TopologyConstants
    {
        /// <summary>
        /// The value differs from the constant's name, and code that compares keys sees only the
        /// value "GetDeviceName".
        /// </summary>
        public const string UpdateDeviceName = "GetDeviceName";

        public const string ResetTopologyRuleContext = "ResetTopologyRuleContext";

        public const string FirmwareVersionRuleContext = "FirmwareVersionRuleContext";

        public const string ReferenceRuleContext = "ReferenceRuleContext";

        public const string MaxCurrentRuleContext = "MaxCurrentRuleContext";

        public const int SingleInstance = 1;
        public const string SetControlParameterStatus = "ControlParameterStatus";

        public const string CreateTopologyBtnStateMgmt = "CreateTopologyBtnStateMgmt";

        public const string SearchReferenceRuleContext = "SearchReferenceRuleContext";
        public const string UpdateValueToModel = "UpdateValueToModel";
        public const string UpdateLabelForModifyTopology = "UpdateLabelForModifyTopology";
        public const string ShowPartialFactorySettingSafetyDialogue = "ShowPartialFactorySettingSafetyDialogue";
        /// <summary>
        /// These three paths are "Drive_" followed by a label that may contain a space.
        /// </summary>
        public const string ReferencePath = "Drive_Reference";
        public const string NominalCurrentPath = "Drive_Nominal Current";
        public const string SupplyVoltagePath = "Drive_Supply Voltage";
        /// <summary>
        /// A single string whose segments are separated by '|', so it must be kept intact when it
        /// is passed on.
        /// </summary>
        public const string DeviceNamePath = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";
    }
}
