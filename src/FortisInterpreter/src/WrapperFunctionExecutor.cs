using CommonDtmShared.Common;
using System;
using System.Runtime.InteropServices;

namespace FortisInterpreter.src
{
    /// <summary>
    /// This class execute all the c++ wrapper function
    /// </summary>
    public class WrapperFunctionExecutor
    {
        /// <summary>
        /// The handle is used as given and never released by this class; whoever loaded the library
        /// owns it and must keep it loaded for as long as this executor is in use.
        /// </summary>
        nint _wrapperDllHandle = IntPtr.Zero;

        /// <summary>
        /// CTor
        /// </summary>
        /// <param name="wrapperDllHandle">The wrapper dll as a handles</param>
        public WrapperFunctionExecutor(nint wrapperDllHandle)
        {
            _wrapperDllHandle = wrapperDllHandle;
        }

        /// <summary>
        /// To destroy PAM instance
        /// </summary>
        /// <param name="pamInstance">PAM instane that need to be destoryed</param>
        public uint DestroyPamInstance(nint pamInstance)
        {
            uint res = 0;
            try
            {
                // Every call resolves the export again and builds a new delegate, and none is
                // cached, so a library whose handle is no longer valid fails here on the next call
                // instead of at construction.
                if (GetDelegateInstance(typeof(Wrapper.pam_destroy_instance)) is Wrapper.pam_destroy_instance pamDestroyInstance)
                {
                    res = pamDestroyInstance(pamInstance);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To create PAM instance
        /// </summary>
        /// <param name="dllPath">The PAM dll full path</param>
        /// <returns>PAM instance as a pointer</returns>
        public nint CreatePamInstance(string dllPath)
        {
            // Zero is returned both when creation fails and when the export cannot be called, so
            // callers must treat zero as "no instance" before passing it to any other method.
            nint res = IntPtr.Zero;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.pam_create_instance)) is Wrapper.pam_create_instance pamCreateInstance)
                {
                    // The path is handed to the native function as is; nothing in this method
                    // checks it for null or for the file being present.
                    res = pamCreateInstance(dllPath);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// Get all parameters mnemo
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <returns>All mnemo</returns>
        public nint GetAllParametersMnemos(nint pIPam)
        {
            // The returned pointer comes from native memory whose layout and lifetime the native
            // library decides; this method neither reads nor frees it.
            nint res = IntPtr.Zero;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_all_parameters_mnemos)) is Wrapper.get_all_parameters_mnemos getAllParamMnemo)
                {
                    res = getAllParamMnemo(pIPam);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// Get parameter's min and max numerical value
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="minimum">Parameter's minimum value</param>
        /// <param name="maximum">Parameter's maximum value</param>
        /// <param name="mnemonic">Parameter's mnemonic</param>
        /// <returns>Return true if succeeded</returns>
        public bool GetRange(nint pIPam, ref uint minimum, ref uint maximum, string mnemonic)
        {
            // False covers both a native failure and a call that never ran; in either case minimum
            // and maximum hold whatever the caller passed in.
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_range)) is Wrapper.get_range getRange)
                {
                    res = getRange(pIPam, ref minimum, ref maximum, mnemonic);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// Get parameter default value
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="defaultvalue">Parameter's default value</param>
        /// <param name="mnemonic">Parameter's mnemonic</param>
        /// <returns>Return true if succeeded</returns>
        public bool GetDefaultValue(nint pIPam, ref uint defaultvalue, string mnemonic)
        {
            // On failure defaultvalue is left as the caller passed it, so callers should check the
            // result before using it.
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_default_value)) is Wrapper.get_default_value getDefaultValue)
                {
                    res = getDefaultValue(pIPam, ref defaultvalue, mnemonic);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// Get parameter's unit
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="mnemonic">Parameter's mnemonic</param>
        /// <param name="result">Result of the unit</param>
        public void GetUnitMnemonic(nint pIPam, string mnemonic, ref nint result)
        {
            // There is no return value, so a failed lookup is seen only by result still holding
            // the caller's initial value, which is zero when the caller starts from zero.
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_unit_mnemonic)) is Wrapper.get_unit_mnemonic getUnitMnemo)
                {
                    // The native side writes a pointer into result; ownership of the memory it
                    // points to is not handled here.
                    getUnitMnemo(pIPam, mnemonic, ref result);
                }
            }
            catch (Exception ) { }
        }

        /// <summary>
        /// Get parameter's number of decimals
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="out_number_of_decimals">The number of decimals for the parameter</param>
        /// <param name="mnemonic">Parameter's mnemonic</param>
        /// <returns>Return true if succeeded</returns>
        public bool GetNumberOfDecimals(nint pIPam, ref int out_number_of_decimals, string mnemonic)
        {
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_number_of_decimals)) is Wrapper.get_number_of_decimals getNumberOfDecimals)
                {
                    res = getNumberOfDecimals(pIPam, ref out_number_of_decimals, mnemonic);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// Get paramater types
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="out_parameter_type">Parameter's type</param>
        /// <param name="out_safety_type">Parameter's safety type</param>
        /// <param name="out_storage_type">Parameter's storage type</param>
        /// <param name="mnemonic">Parameter's mnemonic</param>
        public bool GetTypes(nint pIPam, ref int out_parameter_type, ref int out_safety_type, ref int out_storage_type, string mnemonic)
        {
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_types)) is Wrapper.get_types getTypes)
                {
                    res = getTypes(pIPam, ref out_parameter_type, ref out_safety_type, ref out_storage_type, mnemonic);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To know if the parameter is signed
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="out_is_signed">Return true if the parameter is signed</param>
        /// <param name="mnemonic">Parameter's mnemonic</param>
        public bool IsSigned(nint pIPam, ref bool out_is_signed, string mnemonic)
        {
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.is_signed)) is Wrapper.is_signed isSigned)
                {
                    res = isSigned(pIPam, ref out_is_signed, mnemonic);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To get one list value mnemonic
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="index">Index of the value</param>
        /// <param name="mnemonic">list value's mnemonic</param>
        /// <param name="result">Resulting list value mnemonic</param>
        public void GetOneListMnemonic(nint pIPam, int index, string mnemonic, ref nint result)
        {
            // As with the unit lookup, a failure leaves result unchanged, so callers should start
            // from zero and test for it.
            try
            {
                // The index is passed through without any bounds check; its valid range is
                // whatever the native list holds.
                if (GetDelegateInstance(typeof(Wrapper.get_one_list_mnemonic)) is Wrapper.get_one_list_mnemonic getListOfValues)
                {
                    getListOfValues(pIPam, index, mnemonic, ref result);
                }
            }
            catch (Exception ) { }
        }

        /// <summary>
        /// To get possible list values
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="number_of_values">Number of values</param>
        /// <param name="values_buffer">List of values mnemonic</param>
        /// <param name="logical_address">Logical adress</param>
        /// <returns>Return true when succeded</returns>
        public bool GetPossibleListValues(nint pIPam, ref int number_of_values, ref nint values_buffer, string logical_address)
        {
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_possible_list_values)) is Wrapper.get_possible_list_values getPossibleListValue)
                {
                    // On success the native side sets number_of_values and values_buffer together;
                    // on failure both keep the caller's values, so the count must not be trusted
                    // unless the result is true.
                    res = getPossibleListValue(pIPam, ref number_of_values, ref values_buffer, logical_address);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To get number of mixed mnemonics associated to the parameter
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="out_number_of_mnemonics">Number of mnemonic</param>
        /// <param name="mnemonic">Parameter's mnemonic</param>
        /// <returns>Return true when succeded</returns>
        public bool GetNumberOfMixedMnemonics(nint pIPam, ref int out_number_of_mnemonics, string mnemonic)
        {
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_number_of_mixed_mnemonics)) is Wrapper.get_number_of_mixed_mnemonics getNumberOfMixedMnemonics)
                {
                    res = getNumberOfMixedMnemonics(pIPam, ref out_number_of_mnemonics, mnemonic);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To get paramater's mixed mnemonic specific value
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="out_specific_value">Specific value</param>
        /// <param name="index">Index of specific value</param>
        /// <param name="mnemonic">Parameter's mnemonic</param>
        /// <returns>Return value mnemonic result</returns>
        public nint GetOneMixedSpecificValue(nint pIPam, ref ushort out_specific_value, int index, string mnemonic)
        {
            // A zero pointer means either no mnemonic or a failed call; out_specific_value is only
            // meaningful when the pointer is not zero.
            nint res = IntPtr.Zero;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_one_mixed_specific_value)) is Wrapper.get_one_mixed_specific_value getOneMixedSpecificValue)
                {
                    res = getOneMixedSpecificValue(pIPam, ref out_specific_value, index, mnemonic);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To get visibility status of parameter modified during the last writing of parameter
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <returns>Making visibility changes result</returns>
        public nint GetVisibilityModifiedDuringLastWritingOfParameter(nint pIPam)
        {
            // The answer describes the most recent write, so it has to be read after a WriteValue
            // call and before the next one.
            nint res = IntPtr.Zero;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_visibility_modified_during_the_last_writing_of_parameter)) is Wrapper.get_visibility_modified_during_the_last_writing_of_parameter getParametersModified)
                {
                    res = getParametersModified(pIPam);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To know which parameters are modified during the last writing of parameter
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <returns>List of parameters</returns>
        public nint GetParametersModifiedDuringTheLastWritingOfParameterValue(nint pIPam)
        {
            // Like the visibility query, this reports only on the latest write, so it has to be
            // called between writes to catch every change.
            nint res = IntPtr.Zero;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_parameters_modified_during_the_last_writing_of_parameter_value)) is Wrapper.get_parameters_modified_during_the_last_writing_of_parameter_value getParametersModified)
                {
                    res = getParametersModified(pIPam);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To set compatible data values
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="paramList">List of parameters</param>
        /// <param name="paramListLength">List of parameters length</param>
        /// <returns>Return true when succeeded</returns>
        public bool SetCompatibleData(nint pIPam, uint[] paramList, int paramListLength)
        {
            // The array is marshalled together with an explicit length, and the length is not
            // checked against paramList.Length here; a larger length would let the native side
            // read past the array.
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.set_compat_data_values)) is Wrapper.set_compat_data_values setcompatData)
                {
                    // A null paramList is passed through unchanged; what the native side does with
                    // it is not handled here.
                    res = setcompatData(pIPam, paramList, paramListLength);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To write paramater value
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="valueOfParam">Value of the paramater to write</param>
        /// <param name="mnemonic">Parameter's mnemonic</param>
        /// <returns>Return true when succeeded</returns>
        public bool WriteValue(nint pIPam, uint valueOfParam, string mnemonic)
        {
            // The value is passed as an unsigned 32-bit number, so a signed parameter has to be
            // converted by the caller before it is written.
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.write_value)) is Wrapper.write_value writeValue)
                {
                    res = writeValue(pIPam, valueOfParam, mnemonic);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To reset the PAM to factory settings
        /// </summary>
        /// <param name="pamInstance">The PAM instance</param>
        /// <returns>Return true if succeeded</returns>
        public bool BackToFactorySettings(nint pamInstance)
        {
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.back_to_factory_settings)) is Wrapper.back_to_factory_settings BackToFactorySetting)
                {
                    res = BackToFactorySetting(pamInstance);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To Disable consistency
        /// </summary>
        /// <param name="pamInstance">The PAM instance</param>
        /// <returns>Return true if succeeded</returns>
        public bool DisableConsistency(nint pamInstance)
        {
            // Disable and enable only forward the call; this class keeps no record of the current
            // consistency state.
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.disable_consistency)) is Wrapper.disable_consistency disableConsistency)
                {
                    res = disableConsistency(pamInstance);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To Enable consistency
        /// </summary>
        /// <param name="pamInstance">The PAM instance</param>
        /// <returns>Return true if succeeded</returns>
        public bool EnableConsistency(nint pamInstance)
        {
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.enable_consistency)) is Wrapper.enable_consistency enableConsistency)
                {
                    res = enableConsistency(pamInstance);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To get parameter visibility value
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="hmiId">Parameter's HMI id</param>
        /// <returns>Return visibility of the parameter</returns>
        public bool GetParameterVisibility(nint pIPam, string hmiId)
        {
            // False means hidden, and it is also what any failure returns, so a parameter whose
            // query failed looks the same as a hidden one.
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_parameter_visibility)) is Wrapper.get_parameter_visibility getParamVisibility)
                {
                    res = getParamVisibility(pIPam, hmiId);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To read paramater value
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="out_value_of_parameter">Output value of parameter</param>
        /// <param name="mnemonic">Parameter's menmonic</param>
        /// <returns>Return true if succeeded</returns>
        public bool ReadValue(nint pIPam, ref uint out_value_of_parameter, string mnemonic)
        {
            // A false result leaves out_value_of_parameter as the caller passed it.
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.read_value)) is Wrapper.read_value readValue)
                {
                    res = readValue(pIPam, ref out_value_of_parameter, mnemonic);
                }
            }
            catch (Exception ) { }

            return res;
        }

        #region private function

        /// <summary>
        /// To get delegate instance by type
        /// </summary>
        /// <param name="delegateType">Delegate's type</param>
        /// <returns>Return the delegate as an object</returns>
        private object GetDelegateInstance(Type delegateType)
        {
            object res = null;
            nint pfnPAM = IntPtr.Zero;

            // The native export is looked up by the delegate type's own name, so each nested
            // Wrapper delegate must be named exactly like the exported function; renaming one
            // breaks only that call, at run time.
            pfnPAM = LibraryManager.GetProcAddress(_wrapperDllHandle, delegateType.Name);
            // When the export is not found, the pointer stays zero and this call throws instead of
            // returning null; every public caller catches that and returns its default value.
            res = Marshal.GetDelegateForFunctionPointer(pfnPAM, delegateType);

            return res;
        }

        /// <summary>
        /// Get a parameter visibility
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <param name="parameterHmiId">parameter hmi Id</param>
        /// <returns>Return true if the parameter visibility</returns>
        public bool get_parameter_visibility(nint pIPam, string parameterHmiId)
        {
            // This method calls the same export as GetParameterVisibility and behaves the same
            // way, including returning false on any failure.
            bool res = false;
            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_parameter_visibility)) is Wrapper.get_parameter_visibility get_parameter_visibility)
                {
                    res = get_parameter_visibility(pIPam, parameterHmiId);
                }
            }
            catch (Exception ) { }

            return res;
        }

        /// <summary>
        /// To get the list of parameters that were modified
        /// </summary>
        /// <param name="pIPam">The PAM instance</param>
        /// <returns>The list of parameters that were modified as a string</returns>
        public nint get_visibility_modified_during_the_last_writing_of_parameter(nint pIPam)
        {
            // This method calls the same export as
            // GetVisibilityModifiedDuringLastWritingOfParameter and returns zero on any failure.
            nint resPtr = IntPtr.Zero;

            try
            {
                if (GetDelegateInstance(typeof(Wrapper.get_visibility_modified_during_the_last_writing_of_parameter)) is Wrapper.get_visibility_modified_during_the_last_writing_of_parameter get_params_modified_during_the_last_writing_of_Parameter)
                {
                    resPtr = get_params_modified_during_the_last_writing_of_Parameter(pIPam);
                }
            }
            catch (Exception ) { }

            return resPtr;
        }

        #endregion
    }
}
