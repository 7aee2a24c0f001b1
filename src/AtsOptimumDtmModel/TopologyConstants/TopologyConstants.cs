using System;
using System.Collections.Generic;

namespace AtsOptimumDtmModel.TopologyConstants
{
    /// <summary>
    /// Class to hold constants used for topology
    /// </summary>
    public static class TopologyConstants
    {
        #region constants
        /// <summary>
        /// Constant for Single Instance
        /// </summary>
        public const int SingleInstance = 1;

        /// <summary>
        /// Constant to update the DeviceNameView
        /// </summary>       
        public const string UpdateDeviceName = "GetDeviceName";

        /// <summary>
        /// Get List of Values For Ob1
        /// </summary>
        public const string GetListOfValuesForOb1 = "GetListOfValuesForOb1";

        /// <summary>
        /// Worker Constant for Set Control Parameter Status
        /// </summary>
        public const string SetControlParameterStatus = "ControlParameterStatus";

        /// <summary>
        /// Create Topology Button State Management
        /// </summary>
        public const string CreateTopologyBtnStateMgmt = "CreateTopologyBtnStateMgmt";

        /// <summary>
        /// Worker Constant for Get Single Entry Point Status
        /// </summary>
        public const string GetSingleEntryPointStatus = "GetSingleEntryPointStatus";

        /// <summary>
        /// Worker Constant for Update value to AtsOptimumDtmTopologyModel
        /// </summary>
        public const string UpdateValueToModel = "UpdateValueToModel";

        /// <summary>
        /// Worker Constant to show the partial factory setting safety dialogue
        /// </summary>
        public const string ShowPartialFactorySettingSafetyDialogue = "ShowPartialFactorySettingSafetyDialogue";

        /// <summary>
        /// Worker Constant for update label string
        /// </summary>
        public const string UpdateLabelForModifyTopology = "UpdateLabelForModifyTopology";

        /// <summary>
        /// Evaluate Rule for Communication Protocol
        /// </summary>
        public const string IsCommunicationProtocolExists = "IsCommunicationProtocolExists";

        /// <summary>
        /// Get Control Parameter Status to Evaluate Rule for Communication Protocol
        /// </summary>
        public const string GetControlParameterStatus = "GetControlParameterStatus";

        /// <summary>
        /// Constant for ResetTopologyRuleContext
        /// </summary>
        public const string ResetTopologyRuleContext = "ResetTopologyRuleContext";

        /// <summary>
        /// Constant for FirmwareVersionRuleContext 
        /// </summary>
        public const string FirmwareVersionRuleContext = "FirmwareVersionRuleContext";

        /// <summary>
        /// Constant for ReferenceRuleContext
        /// </summary>
        public const string ReferenceRuleContext = "ReferenceRuleContext";

        /// <summary>
        /// Constant for MaxCurrentRuleContext
        /// </summary>
        public const string MaxCurrentRuleContext = "MaxCurrentRuleContext";

        /// <summary>
        /// Constant for OptionBoardRuleContext
        /// </summary>
        public const string OptionBoardRuleContext = "OptionBoardRuleContext";

        /// <summary>
        /// Constant for SearchReferenceRuleContext
        /// </summary>
        public const string SearchReferenceRuleContext = "SearchReferenceRuleContext";

        /// <summary>
        /// The ID for tcp ethernet ip communication protocol.
        /// </summary>
        public const string EthernetIpId = "6CD80F51-019D-4E60-AEAC-B10144943B4B";

        /// <summary>
        /// The ID for modbus tcp communication protocol.
        /// </summary>
        public const string ModbusTcpId = "59629A41-285F-11DB-A98B-0800200C9A66";

        /// <summary>
        /// The ID for CAN OPEN communication protocol.
        /// </summary>
        public const string CanOpenId = "5ACF9421-8950-4D76-845D-0DBA019A4944";

        /// <summary>
        /// The ID for MBRTU communication protocol.
        /// </summary>
        public const string MbSl = "59629A40-285F-11DB-A98B-0800200C9A66";
        #endregion
    }
}
