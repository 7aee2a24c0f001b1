using System.Collections.Generic;

namespace AtsBasicInterpreter
{
    /// <summary>
    /// Offers an interface to retrieve a value from a parameter or update its current value.
    /// Lets you convert displayed value into decimal value and vice-versa.
    /// </summary>
    public interface IAtlasInterpreter
    {
        /// <summary>
        /// Updates the parameter current value .
        /// </summary>
        /// <param name="sMnemo">The parameter mnemo.</param>
        /// <param name="value">The parameter value to set.</param>
        /// <returns>A boolean to know if the update process succeed.</returns>
        bool SetParameterCurrentValue(string sMnemo, long value);
        /// <summary>
        /// Update all the properties affected by parameters update.
        /// </summary>
        /// <param name="mnemoOfParamToUpdate">A parameters mnemonics list to update.</param>
        void UpdateModifiedParameterProperties(List<string> mnemoOfParamToUpdate);
        /// <summary>
        /// Transforms the displayed value into the associated decimal value.
        /// </summary>
        /// <param name="sMnemo">The parameter mnemo.</param>
        /// <param name="sDispValue">The value to transform.</param>
        /// <returns>The decimal value associated to the parameter.</returns>
        long TransformDisplayedValueToRealValue(string sMnemo, string sDispValue);
        /// <summary>
        /// Transforms the decimal value into the displayed value.
        /// </summary>
        /// <param name="sMnemo">The parameter mnemo.</param>
        /// <param name="iRealValue">The value to transform.</param>
        /// <returns>The displayed value associated to the parameter.</returns>
        string TransformRealValueToDisplayedValue(string sMnemo, long iRealValue);
        /// <summary>
        /// Initializes the system with a specific dll file.
        /// </summary>
        /// <param name="gpDllPath">Path to dll file.</param>
        /// <param name="ncdValue">Locking plug value.</param>
        /// <param name="scalValue">Machine problem identifier.</param>
        /// <param name="spnValue">Machine serial number.</param>
        /// <param name="sfe1Value">Lifts machine equipment 1 value.</param>
        /// <param name="sfe2Value">Lifts machine equipment 2 value.</param>
        /// <param name="sfe3Value">Lifts machine equipment 3 value.</param>
        /// <param name="sfe4Value">Lifts machine equipment 4 value.</param>
        /// <param name="pwvuValue">Visible speed.</param>
        /// <param name="c1CtValue">Evacuation direction.</param>
        /// <param name="pn0Value">Floor 0 position.</param>
        /// <param name="pn1Value">Floor 1 position.</param>
        /// <param name="pn2Value">Floor 2 position.</param>
        /// <param name="prtValue">Delay before dropping the machine brake.</param>
        /// <param name="pwtValue">Time delay torque max.</param>
        /// <param name="ctvuValue">Speed unit.</param>
        /// <returns>A boolean to know if the operation succeed.</returns>
        bool InitializePam(string gpDllPath, ushort ncdValue, ushort scalValue, ushort spnValue,
            ushort sfe1Value, ushort sfe2Value, ushort sfe3Value, ushort sfe4Value, ushort pwvuValue,
            ushort c1CtValue, ushort pn0Value, ushort pn1Value, ushort pn2Value, ushort prtValue,
            ushort pwtValue, ushort ctvuValue);
        /// <summary>
        /// Release managed resource.
        /// </summary>
        void FinalizePam();
        /// <summary>
        /// Reset system to its factory settings.
        /// </summary>
        /// <returns>A boolean to know if the operation succeed.</returns>
        bool ResetToFactorySettings();
        /// <summary>
        /// Retrieves the number of decimal to use with the specified parameter.
        /// </summary>
        /// <param name="sMnemo">the parameter mnemo.</param>
        /// <returns>The number of decimal to which the displayed value must be rounded up.</returns>
        uint GetParameterNumberOfDecimal(string sMnemo);
        /// <summary>
        /// Retrieves the possible values of the defined parameters.
        /// For those not having a list of values this method return an empty dictionnary.
        /// </summary>
        /// <param name="sMnemo">The parameter HMIid or logical address to get values from.</param>
        /// <returns>A dictionnary representing possible values.</returns>
        Dictionary<string, int> GetParameterPossibleValues(string sMnemo);
        /// <summary>
        /// Retrieves all the mnemos of the parameters that have been modified during the last write of a parameter.
        /// </summary>
        /// <returns>A list of modified parameter mnemos.</returns>
        List<string> GetParametersThatHaveBeenModified();
        /// <summary>
        /// Returns parameters Mnemo list.
        /// </summary>
        List<string> GetParametersMnemo();
        /// <summary>
        /// Retrieve the unit id of a specific parameter.
        /// </summary>
        /// <param name="sMnemo">parameter Id.</param>
        string GetParameterUnitId(string sMnemo);
        /// <summary>
        /// Save list of monitored paramters.
        /// </summary>
        /// <param name="monitoredParams">List of parameters to monitor.</param>
        void SetMonitoredParameters(List<string> monitoredParams);
        /// <summary>
        /// Disable parameters consistency like QuickWrite permission.
        /// </summary>
        /// <returns>A boolean to know if the operation succeed.</returns>
        bool DisableConsistency();
        /// <summary>
        /// Enable parameters consistency like QuickWrite permission.
        /// </summary>
        /// <returns>A boolean to know if the operation succeed.</returns>
        bool EnableConsistency();
        /// <summary>
        /// Check parameter type is a numerical type.
        /// </summary>
        /// <param name="sMnemo">Parameter identifier.</param>
        /// <returns>True if parameter value can be considered as a number.</returns>
        bool IsNumericalType(string sMnemo);
        /// <summary>
        /// Returns a boolean to know if ATS built in consistency control is disabled.
        /// </summary>
        bool ConsistencyDisabled { get; }
        /// <summary>
        /// Indicates if a parameter is signed.
        /// </summary>
        bool IsParameterSigned(string sMnemo);
        /// <summary>
        /// Returns parameter Mnemo list.
        /// </summary>
        List<string> ParameterMnemos { get; }
        /// <summary>
        /// Returns AtlasParameter object from mnemo
        /// </summary>
        AtsBasicDtmModel.AtlasParameter GetParameterInfo(string mNemo);
        /// <summary>
        /// Returns AtlasParameter type.
        /// </summary>
        /// <param name="sMnemo">AtlasParameter mnemo.</param>
        AtsBasicDtmModel.AtlasParameter.EnumType GetParameterType(string sMnemo);
        /// <summary>
        /// Retrieves all the visible parameters that have been modified.
        /// </summary>
        /// <returns>A list of visible modified parameter mnemos.</returns>
        List<string> GetParametersVisibilityThatHaveBeenModified();
        /// <summary>
        /// Retrieves the visibility status of a given parameter.
        /// </summary>
        /// <returns>The visibility value (True or False).</returns>
        bool GetParameterVisibility(string hmiId);
        /// <summary>
        /// Retrieves the monitored parameters.
        /// </summary>
        List<string> GetMonitoredParameters();
        /// <summary>
        /// Saves the settings monitored parameters.
        /// </summary>
        void SetMonitoredSettingsParameters(List<string> parameterList);
        /// <summary>
        /// Retrieves the monitored settings parameters.
        /// </summary>
        List<string> GetMonitoredSettingsParameters();

    }
}
