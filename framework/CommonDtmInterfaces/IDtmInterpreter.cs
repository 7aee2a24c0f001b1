using System.Collections.Generic;
using CommonParameterTemplates;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// The interpreter of a drive's parameters: their values, types, ranges and consistency.
    /// </summary>
    public interface IDtmInterpreter
    {
        List<string> ParameterMnemos { get; }

        bool ConsistencyDisabled { get; }

        bool DisableConsistency();

        bool EnableConsistency();

        DtmParameter GetParameterInfo(string sMnemo);

        DtmParameter.EnumType GetParameterType(string sMnemo);

        uint GetParameterNumberOfDecimal(string sMnemo);

        bool IsParameterSigned(string sMnemo);

        string GetParameterUnitId(string sMnemo);

        bool GetParameterVisibility(string hmiId);

        Dictionary<string, int> GetParameterPossibleValues(string sMnemo);

        List<string> GetParametersMnemo();

        List<string> GetParametersThatHaveBeenModified();

        List<string> GetParametersVisibilityThatHaveBeenModified();

        List<string> GetMonitoredParameters();

        void SetMonitoredParameters(List<string> monitoredParameters);

        void SetMonitoredSettingsParameters(List<string> monitoredSettingsParameters);

        bool SetParameterCurrentValue(string sMnemo, long value);

        bool ResetToFactorySettings();

        long TransformDisplayedValueToRealValue(string sMnemo, string sDispValue);

        string TransformRealValueToDisplayedValue(string sMnemo, long iRealValue);
    }
}
