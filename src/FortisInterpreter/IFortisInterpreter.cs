using CommonDtmInterfaces;
using CommonParameterTemplates;
using System.Collections.Generic;

namespace FortisInterpreter
{
    /// <summary>
    /// Interface of the Fortis DTM interpreter
    /// </summary>
    public interface IFortisInterpreter : IDtmInterpreter
    {
        /// <summary>
        /// Initalize the PAM
        /// </summary>
        /// <param name="ps3PamDllPath">The PAM dll path</param>
        /// <param name="ncvValue">NCV value</param>
        /// <param name="vcalValue">VCAL value</param>
        /// <param name="spnValue">SPN value</param>
        /// <param name="sFE1Value">SFE1 value</param>
        /// <param name="sFE2Value">SFE2 value</param>
        /// <param name="sFE3Value">SFE3 value</param>
        /// <param name="sFE4Value">SFE4 value</param>
        /// <param name="pWVUValue">PWVU value</param>
        /// <param name="c1CTValue">C1CT value</param>
        /// <param name="productName">Product name value</param>
        /// <param name="pn0Value">PN0 value</param>
        /// <param name="pn1Value">PN1 value</param>
        /// <param name="pn2Value">PN2 value</param>
        /// <param name="o1ctValue">O1CT value</param>
        /// <param name="o1cgValue">O1CG value</param>
        /// <param name="o2ctValue">O2CT value</param>
        /// <param name="o2cgValue">O2CG value</param>
        /// <param name="ctvuValue">CTVU value</param>
        /// <param name="sIZEValue">SIZE value</param>
        /// <param name="occtValue">OCCT value</param>
        /// <param name="pwtValue">PWT value</param>
        /// <param name="firmwareVersion">Firmware version</param>
        /// <param name="o3ctValue">03CT value</param>
        /// <param name="o3cgValue">O3CG value</param>
        /// <param name="o3svValue">O3SV value</param>
        /// <param name="wcalValue">WCAL value</param>
        /// <param name="wrapperDllPath">Wrapper dll path</param>
        /// <returns>Return true if dtm initalized</returns>
        bool InitializePam(
            string   ps3PamDllPath,
            ushort   ncvValue,
            ushort   vcalValue,
            ushort   spnValue,
            ushort   sFE1Value,
            ushort   sFE2Value,
            ushort   sFE3Value,
            ushort   sFE4Value,
            ushort   pWVUValue,
            ushort   c1CTValue,
            string   productName,
            ushort   pn0Value,
            ushort   pn1Value,
            ushort   pn2Value,
            ushort   o1ctValue,
            ushort   o1cgValue,
            ushort   o2ctValue,
            ushort   o2cgValue,
            ushort   ctvuValue,
            ushort   sIZEValue,
            ushort   occtValue,
            ushort   pwtValue,
            string   firmwareVersion,
            ushort   o3ctValue,
            ushort   o3cgValue,
            ushort   o3svValue,
            ushort   wcalValue,
            string   wrapperDllPath);

        /// <summary>
        /// To finalize the DTM
        /// </summary>
        void FinalizePam();

        /// <summary>
        /// To set parameter value
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <param name="value">Value to set</param>
        /// <returns>Return true if succeeded</returns>
        bool SetParameterCurrentValue(string sMnemo, long value);

        /// <summary>
        /// To Update parameter's properties 
        /// </summary>
        /// <param name="mnemoOfParamToUpdate">Parameter's mnemonic</param>
        void UpdateModifiedParameterProperties(List<string> mnemoOfParamToUpdate);

        /// <summary>
        /// Get current value of parameter
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <returns>Return the Current value</returns>
        long GetParameterCurrentValue(string sMnemo);

        /// <summary>
        /// Get default value of parameter
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <returns>Return the default value</returns>
        long GetParameterDefaultValue(string sMnemo);

        /// <summary>
        /// Reset the DTM to Factory setttings
        /// </summary>
        /// <returns>Retrun true if succeeded</returns>
        bool ResetToFactorySettings();

        /// <summary>
        /// Get the minimal value of a parameter
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <returns>Return the minimum value</returns>
        long GetNumericalParameterMinValue(string sMnemo);

        /// <summary>
        /// Get the maximum value of a parameter
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <returns>Return the maximum value</returns>
        long GetNumericalParameterMaxValue(string sMnemo);

        /// <summary>
        /// Get the number of decimal
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <returns>Return the number of decimal</returns>
        uint GetParameterNumberOfDecimal(string sMnemo);

        /// <summary>
        /// Get the parameter possible values
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <returns>Return a map of mnemonic</returns>
        Dictionary<string, int> GetParameterPossibleValues(string sMnemo);

        /// <summary>
        /// Get the parameters thats have been modified during the las paramater value
        /// </summary>
        /// <returns>Return a list of parameters which have been modified</returns>
        List<string> GetParametersThatHaveBeenModified();

        /// <summary>
        /// Get the list of parameter mnemos
        /// </summary>
        /// <returns>Return a list of mnemonic</returns>
        List<string> GetParametersMnemo();

        /// <summary>
        /// Retrieves the displayed current value
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <returns>Return the displayed current value as a string</returns>
        string GetParameterDisplayedCurrentValue(string sMnemo);

        /// <summary>
        /// Retrieves the displayed default value
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <returns>Return the displayed default value as a string</returns>
        string GetParameterDisplayedDefaultValue(string sMnemo);

        /// <summary>
        /// Retrieves the displayed value
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <param name="curValue">The current value</param>
        /// <returns>Return the displayed value of a parameter as a string</returns>
        string GetParameterDisplayedValue(string sMnemo, long curValue);

        /// <summary>
        /// Retrieves the displayed max value
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <returns>Returns the displayed max value</returns>
        string GetParameterDisplayedMaxValue(string sMnemo);

        /// <summary>
        /// Retrieves the displayed min value
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <returns>Returns the displayed min value</returns>
        string GetParameterDisplayedMinValue(string sMnemo);

        /// <summary>
        ///  Retrieves the unit mnemonic
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <returns>Returns the unit Id</returns>
        string GetParameterUnitId(string sMnemo);

        /// <summary>
        /// To Transforms a displayed value into a real value of a parameter
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <param name="sDispValue">The displayed value</param>
        /// <returns>Return the transformed real value of a parameter</returns>
        long TransformDisplayedValueToRealValue(string sMnemo, string sDispValue);

        /// <summary>
        /// To Transforms a real value into a displayed value of a parameter
        /// </summary>
        /// <param name="sMnemo">Parameter's mnemonic</param>
        /// <param name="iRealValue">The real value</param>
        /// <returns>Return the transformed displayed value of a parameter</returns>
        string TransformRealValueToDisplayedValue(string sMnemo, long iRealValue);

        /// <summary>
        /// To Set the monitored parameters
        /// </summary>
        /// <param name="monitoredParameters">The list of monitored parameters</param>
        void SetMonitoredParameters(List<string> monitoredParameters);

        /// <summary>
        /// To Disable consistency
        /// </summary>
        /// <returns>Return true if succeeded</returns>
        bool DisableConsistency();

        /// <summary>
        /// To Enable consistency
        /// </summary>
        /// <returns>Return true if succeeded</returns>
        bool EnableConsistency();

        /// <summary>
        /// To know if the parameter type is numerical
        /// </summary>
        /// <param name="sMnemo">The parameter's mnemonic</param>
        /// <returns>Returns true if the type is numerical</returns>
        bool IsNumericalType(string sMnemo);

        /// <summary>
        /// Get the parameter consistency is disabled
        /// </summary>
        bool ConsistencyDisabled { get; }

        /// <summary>
        /// To know if the parameter is signed 
        /// </summary>
        /// <param name="sMnemo">The parameter's mnemonic</param>
        /// <returns>Return true if the parameter is signed</returns>
        bool IsParameterSigned(string sMnemo);

        /// <summary>
        /// Get the parameter mnemos
        /// </summary>
        List<string> ParameterMnemos{ get; }

        /// <summary>
        /// Get the parameter by its mnemo
        /// </summary>
        /// <param name="mNemo">The mnemonic</param>
        /// <returns>Return the parameter</returns>
        DtmParameter GetParameter(string mNemo);
    }
}
