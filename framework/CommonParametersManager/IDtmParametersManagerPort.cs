using System.Collections.Generic;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;

namespace CommonParametersManager
{
    /// <summary>
    /// The port of a DTM's device parameters manager: on top of the models, the drive's
    /// consistency, configurations, factory settings, value conversions and parameter lists.
    /// </summary>
    public interface IDtmParametersManagerPort : IParametersManagerPort
    {
        /// <summary>True once the parameters manager brick was released.</summary>
        new bool Released { get; }

        List<string> GetEthernetAdvanceList { get; }

        List<string> GetEthernetBasicList { get; }

        List<string> GetEthernetDeviceParametersBasicList { get; }

        List<string> GetProfinetParametersList { get; }

        List<string> GetPumpFunctionsList { get; }

        List<string> GetPumpProtectionList { get; }

        List<string> GetSecurityParams { get; }

        List<string> GetListOfMonitoredParameters();

        string GetDiagnosticsFilePath();

        string GetParameterUnitId(IParameter parameter);

        uint GetParameterNumberOfDecimal(string sMnemo);

        bool DisableConsistency();

        bool EnableConsistency();

        void DisableConfigurationUpdate(bool value);

        void CopyConfiguration(string targetConfName);

        void CopyConfiguration(string sourceAttribute, string targetAttribute, IConfiguration sourceConf, IConfiguration targetConf);

        void RestoreConfiguration(string SourceConfName);

        void ResetToFactorySettings();

        void CustomizeOemFactorySettings();

        void CustomizeZallanexFactorySettings();

        void ExecuteOemFactorySettings();

        void ExecuteAdvancedEthernetFCS();

        void ExecuteEthernetFCS();

        string GetRawValueOfAttribute(ICustomParameter deviceParameter, string attributeId);

        string GetEditModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId);

        string GetPercentageModeValueOfAttribute(ICustomParameter deviceParameter, string attributeId);

        string TransformDisplayedValueToRealValue(IAttribute relatedAttribute, string displayedValue);

        string TransformDisplayedValueToRealValue(ICustomParameter deviceParameter, string attributeId, string displayModeValue);

        string TransformRealValueToDisplayedValue(IAttribute relatedAttribute, string realValue);

        string TransformRealValueToDisplayValue(ICustomParameter deviceParameter, string attributeId);

        bool IsMutableParameter(IAttribute attribute);

        bool IsSavedProject();

        void ChangeGridColumnHeaderName(string columnName, string confName);

        void UpdateGridColumnHeaderFromTheModel(string columnName);

        void ClearMyMenuGroup();

        void ClearVisibilityList();

        void UpdateParameters(List<string> listofParameters);

        void UpdateReadOnlyPropertyOfParameters();

        void UpdateGattingOffStatus();

        void UpdateMultiConfigStatus(string multiConf);

        void UpdatePresetParameter();

        void UpdateSignValue();

        void UpdateDeviceNameToEnvModel();

        void UpdateContinueLockModeStatus();

        void UpdateServiceSparepartManagementStatus();
    }
}
