using System.Collections.Generic;
using AtsOptimumDtmModel;

namespace AtsOptimumInterpreter
{
    /// <summary>
    /// What the AtsOptimum parameter manager asks of the interpreter of the drive's parameter
    /// library: parameter mnemos, properties and values, and the conversion of values to and from
    /// their displayed form.
    /// </summary>
    public interface IAtlasInterpreter
    {
        bool ConsistencyDisabled { get; }
        List<string> ParameterMnemos { get; }

        bool InitializePam(string gpDllPath, ushort ncdValue, ushort scalValue, ushort spnValue, ushort sfe1Value,
            ushort sfe2Value, ushort sfe3Value, ushort sfe4Value, ushort pwvuValue, ushort c1CtValue, ushort pn0Value,
            ushort pn1Value, ushort pn2Value, ushort prtValue, ushort pwtValue, ushort ctvuValue, ushort o1CtValue, ushort o1CgValue);
        bool ResetToFactorySettings();
        bool DisableConsistency();
        bool EnableConsistency();
        bool IsParameterSigned(string sMnemo);
        uint GetParameterNumberOfDecimal(string sMnemo);
        Dictionary<string, int> GetParameterPossibleValues(string parameterId);
        List<string> GetParametersMnemo();
        List<string> GetParametersThatHaveBeenModified();
        List<string> GetParametersVisibilityThatHaveBeenModified();
        string GetParameterUnitId(string sMnemo);
        List<string> GetMonitoredParameters();
        void SetMonitoredParameters(List<string> monitoredParams);
        void SetMonitoredSettingsParameters(List<string> parameterList);
        bool SetParameterCurrentValue(string sMnemo, long value);
        long TransformDisplayedValueToRealValue(string sMnemo, string sDispValue);
        string TransformRealValueToDisplayedValue(string sMnemo, long iRealValue);
        AtlasParameter.EnumType GetParameterType(string sMnemo);
        AtlasParameter GetParameterInfo(string sMnemo);
        bool GetParameterVisibility(string hmiId);
    }
}
