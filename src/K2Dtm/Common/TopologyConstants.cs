/*
 * Shared constants for topology code: key strings, most equal to their own constant names, plus
 * power unit labels, voltage labels and codes, placeholder texts, a count and four identifier
 * strings in GUID format.
 */
namespace K2Dtm.Common
{
    public static class TopologyConstants
    {
        /// <summary>
        /// The value is "GetDeviceName", not the constant's own name, so searches by value must use
        /// that text.
        /// </summary>
        public const string UpdateDeviceName="GetDeviceName";
        public const string VoltageRuleContext = "VoltageRuleContext";
        public const string ResetTopologyRuleContext = "ResetTopologyRuleContext";
        public const string FirmwareVersionRuleContext = "FirmwareVersionRuleContext";
        public const string ReferenceRuleContext = "ReferenceRuleContext";
        public const int SingleInstance=1;
        public const string InitializeRulesFactory="InitializeRulesFactory";
        public const string CreateTopologyBtnStateMgmt="CreateTopologyBtnStateMgmt";
        public const string PowerUnitKw = "kW";
        public const string PowerUnitHp = "HP";
        public const string SearchReferenceRuleContext = "SearchReferenceRuleContext";
        public const string CurrentVoltage200V="200V";
        public const string CurrentVoltage400V="400V";
        /// <summary>
        /// Two-asterisk placeholder for the voltage selection; the power placeholder below uses
        /// three asterisks, so the two are not interchangeable.
        /// </summary>
        public const string DefaultVoltageSelectionText = "**";
        /// <summary>
        /// VoltageSelection200V and VoltageSelection400V hold short codes, unlike
        /// CurrentVoltage200V and CurrentVoltage400V, which hold readable voltage text.
        /// </summary>
        public const string VoltageSelection200V = "M3";
        public const string VoltageSelection400V = "N4";
        public const string MaxCurrentRuleContext = "MaxCurrentRuleContext";
        public const string PowerRuleContext = "PowerRuleContext";
        public const string PowerRuleContextOnChangeOfUnits = "PowerRuleContextOnChangeOfUnits";
        public const string DefaultPowerSelectionText = "***";
        public const string IpRuleContext = "IpRuleContext";
        public const string OptionBoardRuleContext = "OptionBoardRuleContext";
        public const string UpdateValueToModel="UpdateValueToModel";
        /// <summary>
        /// Same text as the NominalPower property of K2TopologyCharacteristicsDataModel.
        /// </summary>
        public const  string NominalPower = "NominalPower";
        public const string ShowPartialFactorySettingSafetyDialogue = "ShowPartialFactorySettingSafetyDialogue";
        public const string PrepareModifyTopologyData = "PrepareModifyTopologyData";
        public const string GetPreviousPowerUnitTypeRule = "GetPreviousPowerUnitTypeRule";
        public const string VoltageIPRule = "VoltageIPRule";
        public const string EthernetIpId = "6CD80F51-019D-4E60-AEAC-B10144943B4B";
        /// <summary>
        /// ModbusTcpId and MbSl differ by one character, so copy these values exactly.
        /// </summary>
        public const string ModbusTcpId = "59629A41-285F-11DB-A98B-0800200C9A66";
        public const string CanOpenId = "5ACF9421-8950-4D76-845D-0DBA019A4944";
        public const string MbSl="59629A40-285F-11DB-A98B-0800200C9A66";
    }
}
