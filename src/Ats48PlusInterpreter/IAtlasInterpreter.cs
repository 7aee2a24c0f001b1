using System.Collections.Generic;
using ATS48PlusDtmModel;

namespace Ats48PlusInterpreter
{
    /// <summary>
    /// Interpreter over a single native parameter library instance. InitializePam must succeed
    /// before the other members are used, and FinalizePam ends that instance.
    /// </summary>
    public interface IAtlasInterpreter
    {
        /// <summary>
        /// Set the value of the given parameter
        /// </summary>
        /// <param name="sMnemo">Mnemonic of the parameter</param>
        /// <param name="value">Value to be assigned to this parameter</param>
        /// <returns></returns>
        bool SetParameterCurrentValue(string sMnemo, long value);

        /// <summary>
        /// Transform the display value to a real value.
        /// For an Enum, the enum value will be transform into a register value.
        /// </summary>
        /// <param name="sMnemo">Mnemonic used to know the transformation to make</param>
        /// <param name="sDispValue">Current display value</param>
        /// <returns>The real value</returns>
        long TransformDisplayedValueToRealValue(string sMnemo, string sDispValue);

        /// <summary>
        /// Transform the real value to displayable value.
        /// For an Enum, the enum value will be transform into a string value.
        /// </summary>
        /// <param name="sMnemo">Mnemonic used to know the transformation to make</param>
        /// <param name="iRealValue">Current real value</param>
        /// <returns>The display value</returns>
        string TransformRealValueToDisplayedValue(string sMnemo, long iRealValue);

        /// <summary>
        /// This method loads the PAM DLL.
        /// </summary>
        /// <param name="gpDllPath">The PAM dll path.</param>
        /// <param name="ncdValue">value of NCD parameter</param>
        /// <param name="scalValue">value of SCAL parameter</param>
        /// <param name="spnValue">value of SPN parameter</param>
        /// <param name="sfe1Value">value of SFE1 parameter</param>
        /// <param name="sfe2Value">value of SFE2 parameter</param>
        /// <param name="sfe3Value">value of SFE3 parameter</param>
        /// <param name="sfe4Value">value of SFE4 parameter</param>
        /// <param name="pwvuValue">value of PWVU parameter</param>
        /// <param name="c1CtValue">value of C1CT parameter</param>
        /// <param name="pn0Value">value of PN0 parameter</param>
        /// <param name="pn1Value">value of PN1 parameter</param>
        /// <param name="pn2Value">value of PN2 parameter</param>
        /// <param name="prtValue">value of PRT parameter</param>
        /// <param name="pwtValue">value of PWT parameter</param>
        /// <param name="ctvuValue">value of CTVU parameter</param>
        /// <param name="o1CtValue">value of O1CT parameter</param>
        /// <param name="o1CgValue">value of O1CG parameter</param>
        /// <returns></returns>
        bool InitializePam(string gpDllPath, ushort ncdValue, ushort scalValue, ushort spnValue, ushort sfe1Value, ushort sfe2Value, ushort sfe3Value,
                                        ushort sfe4Value, ushort pwvuValue, ushort c1CtValue, ushort pn0Value, ushort pn1Value, ushort pn2Value, ushort prtValue, ushort pwtValue,
                                        ushort ctvuValue, ushort o1CtValue, ushort o1CgValue);

        /// <summary>
        /// Finalizes the PAM.  This method destroys PAM instance.
        /// </summary>
        void FinalizePam();

        /// <summary>
        /// Will back the device to the factory settings.
        /// </summary>
        bool ResetToFactorySettings();

        /// <summary>
        /// Get the decimal number of a parameter from its mnemonic.
        /// This value is embeded in wrapper.
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <returns></returns>
        uint GetParameterNumberOfDecimal(string sMnemo);

        /// <summary>
        /// Get the possibles values of one parameter
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <returns></returns>
        Dictionary<string, int> GetParameterPossibleValues(string sMnemo);

        /// <summary>
        /// Gets the parameters mnemonic list that have been modified
        /// </summary>
        /// <returns></returns>
        List<string> GetParametersThatHaveBeenModified();

        /// <summary>
        /// Get the parameters mnemonic list
        /// </summary>
        /// <returns></returns>
        List<string> GetParametersMnemo();

        /// <summary>
        /// Gets a parameter unit id
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <returns></returns>
        string GetParameterUnitId(string sMnemo);

        /// <summary>
        /// Sets the monitored parameters
        /// </summary>
        void SetMonitoredParameters(List<string> monitoredParams);

        /// <summary>
        /// Disables the consistency.
        /// </summary>
        /// <returns>True if the disabling of the consistency succeeded</returns>
        bool DisableConsistency();

        /// <summary>
        /// Does the verification consistency between the backing and value of this parameter.
        /// </summary>
        /// <returns>True if the enabling of the consistency succeeded</returns>
        bool EnableConsistency();

        /// <summary>
        /// Gets a value indicating whether [consistency disabled].
        /// </summary>
        /// <value><c>true</c> if [consistency disabled]; otherwise, <c>false</c>.</value>
        bool ConsistencyDisabled { get; }

        /// <summary>
        /// Gets a value indicating whether [this parameter is signed].
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <returns><c>true</c> if [is parameter signed] [the specified s mnemo]; otherwise, <c>false</c>.</returns>
        bool IsParameterSigned(string sMnemo);

        /// <summary>
        /// return the parameter mnemo list.
        /// </summary>
        ///<returns>The parameter mnemo list</returns>
        List<string> ParameterMnemos { get; }

        /// <summary>
        /// Get information on this parameter.
        /// </summary>
        /// <param name="mNemo"></param>
        /// <returns></returns>
        AtlasParameter GetParameterInfo(string mNemo);

        /// <summary>
        /// Gets the type of this parameter returned by the PAM wrapper.
        /// </summary>
        /// <param name="sMnemo"></param>
        /// <returns></returns>
        AtlasParameter.EnumType GetParameterType(string sMnemo);

        /// <summary>
        /// Gets the parameters visibility that have been modified
        /// </summary>
        /// <returns></returns>
        List<string> GetParametersVisibilityThatHaveBeenModified();

        /// <summary>
        /// Gets whether the specified parameter is visible or not
        /// </summary>
        /// <param name="hmiId"></param>
        /// <returns></returns>
        bool GetParameterVisibility(string hmiId);

        /// <summary>
        /// Gets the monitored parameters list
        /// </summary>
        List<string> GetMonitoredParameters();

        /// <summary>
        /// Sets the monitored Settings parameters list
        /// </summary>
        void SetMonitoredSettingsParameters(List<string> parameterList);
    }
}
