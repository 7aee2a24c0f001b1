using System;
using System.Runtime.InteropServices;

namespace Ats48PlusInterpreter
{
    /// <summary>
    /// Class that builts the framework to call wrapper functions
    /// </summary>
    public class WrapperFunctionExecutor
    {
        /// <summary>
        /// Handle of the already loaded wrapper library. Every call looks up its export through
        /// this handle, so it has to stay loaded for as long as this executor is used.
        /// </summary>
        private IntPtr _wrapperDllHandle = System.IntPtr.Zero;

        /// <summary>
        /// Constructor of WrapperFunctions
        /// </summary>
        /// <param name="wrapperDllHandle">wrapper Dll Handle</param>
        public WrapperFunctionExecutor(IntPtr wrapperDllHandle)
        {
            // The handle is stored without being checked. If it is zero, the later lookups do not
            // find a function, and each wrapper method then returns its default result.
            _wrapperDllHandle = wrapperDllHandle;
        }

        #region WrapperLib functions
 
        /// <summary>
        ///  Destroys Pam Instance
        /// </summary>
        /// <param name="pamInstance">application instance</param>
        public uint DestroyPamInstance(IntPtr pamInstance)
        {
            // Returns 0 when the export cannot be found or the call throws. Callers cannot tell
            // that apart from a destroy result of 0.
            uint returnedValue = 0;
            try
            {
                // The export is found by the delegate type's name, so the nested delegate names in
                // WrapperFunctions must match the native export names exactly. Renaming one breaks
                // the lookup silently.
                WrapperFunctions.pam_destroy_instance pam_destroy_instance = GetDelegateInstance(typeof(WrapperFunctions.pam_destroy_instance)) as WrapperFunctions.pam_destroy_instance;

                if (pam_destroy_instance != null)
                {
                    returnedValue = pam_destroy_instance(pamInstance);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }

        /// <summary>
        /// Description Loading
        /// </summary>
        /// <param name="pamInstance">Application instance</param>
        public bool LoadDeviceDescription(IntPtr pamInstance)
        {
            // Returns false if the load fails, if the export is missing, or if any exception
            // occurs. All three cases look the same to the caller.
            bool returnedValue = false;
            try
            {
                WrapperFunctions.load_device_description load_device_description = GetDelegateInstance(typeof(WrapperFunctions.load_device_description)) as WrapperFunctions.load_device_description;

                if (load_device_description != null)
                {
                    returnedValue = load_device_description(pamInstance);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }

        /// <summary>
        /// Creates Pam Instance
        /// </summary>
        /// <param name="dllPath"></param>
        public IntPtr CreatePamInstance(string dllPath)
        {
            // Returns IntPtr.Zero on any failure. Callers must treat a zero handle as having no
            // instance, and must not pass it to the other calls.
            IntPtr returnedValue = System.IntPtr.Zero;
            try
            {
                WrapperFunctions.pam_create_instance pam_create_instance = GetDelegateInstance(typeof(WrapperFunctions.pam_create_instance)) as WrapperFunctions.pam_create_instance;

                if (pam_create_instance != null)
                {
                    returnedValue = pam_create_instance(dllPath);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }

        /// <summary>
        /// Gets all parameters mnemos
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <returns>All parameters</returns>
        public System.IntPtr GetAllParametersMnemos(IntPtr pIPam)
        {
            // The pointer belongs to the native library. This method does not parse it or free it.
            System.IntPtr returnedValue = System.IntPtr.Zero;
            try
            {
                WrapperFunctions.get_all_parameters_mnemos get_all_parameters_mnemos = GetDelegateInstance(typeof(WrapperFunctions.get_all_parameters_mnemos)) as WrapperFunctions.get_all_parameters_mnemos;

                if (get_all_parameters_mnemos != null)
                {
                    returnedValue = get_all_parameters_mnemos(pIPam);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }
        /// <summary>
        /// Gets minimum and maximum of one given parameter (by mnemonic)
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="minimum">Minimum</param>
        /// <param name="maximum">Maximum</param>
        /// <param name="mnemonic">Mnemo of parameter</param>
        public bool GetRange(IntPtr pIPam, ref uint minimum, ref uint maximum, String mnemonic)
        {
            // Returns false on any failure. In that case minimum and maximum keep whatever values
            // the caller passed in.
            bool returnedValue = false;
            try
            {
                WrapperFunctions.get_range get_range = GetDelegateInstance(typeof(WrapperFunctions.get_range)) as WrapperFunctions.get_range;

                if (get_range != null)
                {
                    // Minimum and maximum come back as uint even for signed parameters. The caller
                    // has to reinterpret them, using IsSigned, before comparing them.
                    returnedValue = get_range(pIPam, ref minimum, ref maximum, mnemonic);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }
        /// <summary>
        /// Gets the default value of this parameter
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="defaultvalue">Default value</param>
        /// <param name="mnemonic">Parameter Mnemo</param>
        public bool GetDefaultValue(IntPtr pIPam, ref uint defaultvalue, String mnemonic)
        {
            // If false is returned, defaultvalue is left as the caller set it.
            bool returnedValue = false;
            try
            {

                WrapperFunctions.get_default_value get_default_value = GetDelegateInstance(typeof(WrapperFunctions.get_default_value)) as WrapperFunctions.get_default_value;

                if (get_default_value != null)
                {
                    returnedValue = get_default_value(pIPam, ref defaultvalue, mnemonic);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;

        }
        /// <summary>
        /// Gets the unit mnemonic of the given parameter
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="mnemonic">Mnemo of parameter</param>
        /// <param name="result">Mnemo of unit</param>
        public void GetUnitMnemonic(IntPtr pIPam, string mnemonic, ref System.IntPtr result)
        {
            // This method returns nothing, so failure can be seen only if result is still the
            // value the caller passed in. Callers should set it to IntPtr.Zero first.
            try
            {
                WrapperFunctions.get_unit_mnemonic get_unit_mnemonic = GetDelegateInstance(typeof(WrapperFunctions.get_unit_mnemonic)) as WrapperFunctions.get_unit_mnemonic;

                if (get_unit_mnemonic != null)
                {
                     // This delegate has no LPStr attribute on mnemonic, so the runtime's default
                     // string marshalling is used for this call.
                     get_unit_mnemonic(pIPam, mnemonic, ref result);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// Gets decimal number of one given parameter (by mnemonic)
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="out_number_of_decimals">Decimals</param>
        /// <param name="mnemonic">Parameter Mnemo</param>
        public bool GetNumberOfDecimals(IntPtr pIPam, ref System.Int32 out_number_of_decimals, string mnemonic)
        {
            // If false is returned, out_number_of_decimals is left unchanged.
            bool returnedValue = false;
            try
            {
                WrapperFunctions.get_number_of_decimals get_number_of_decimals = GetDelegateInstance(typeof(WrapperFunctions.get_number_of_decimals)) as WrapperFunctions.get_number_of_decimals;

                if (get_number_of_decimals != null)
                {
                    returnedValue = get_number_of_decimals(pIPam, ref out_number_of_decimals, mnemonic);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }
        /// <summary>
        /// Gets parameter type, safety type and storage type of one given parameter (by mnemonic)
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="out_parameter_type">Type Parameter</param>
        /// <param name="out_safety_type">Safety Type Parameter</param>
        /// <param name="out_storage_type">Storage Type Parameter</param>
        /// <param name="mnemonic">Param Mnemo</param>
        public bool GetTypes(IntPtr pIPam, ref System.Int32 out_parameter_type, ref System.Int32 out_safety_type, ref System.Int32 out_storage_type, string mnemonic)
        {
            // If false is returned, the three type outputs keep the values the caller passed in.
            bool returnedValue = false;
            try
            {
                WrapperFunctions.get_types get_types = GetDelegateInstance(typeof(WrapperFunctions.get_types)) as WrapperFunctions.get_types;

                if (get_types != null)
                {
                    returnedValue = get_types(pIPam, ref out_parameter_type, ref out_safety_type, ref out_storage_type, mnemonic);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }
        /// <summary>
        /// Gets signed value of this parameter
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="out_is_signed">Signature information</param>
        /// <param name="mnemonic">Parameter mnemo</param>
        public bool IsSigned(IntPtr pIPam, ref bool out_is_signed, string mnemonic)
        {
            // If false is returned, out_is_signed is left unchanged, so the caller's starting
            // value is used.
            bool returnedValue = false;
            try
            {
                WrapperFunctions.is_signed is_signed = GetDelegateInstance(typeof(WrapperFunctions.is_signed)) as WrapperFunctions.is_signed;

                if (is_signed != null)
                {
                    returnedValue = is_signed(pIPam, ref out_is_signed, mnemonic);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }
        /// <summary>
        /// Gets the visibility of the given parameter
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="hmiId">HMIId</param>
        public bool GetParameterVisibility(IntPtr pIPam, string hmiId)
        {
            // False here can mean the parameter is hidden, or that the call failed. The two cannot
            // be told apart.
            bool returnedValue = false;
            try
            {
                WrapperFunctions.get_parameter_visibility get_parameter_visibility = GetDelegateInstance(typeof(WrapperFunctions.get_parameter_visibility)) as WrapperFunctions.get_parameter_visibility;

                if (get_parameter_visibility != null)
                {
                    returnedValue = get_parameter_visibility(pIPam, hmiId);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;

        }
        /// <summary>
        /// Gets one possible mnemonic for a given (index) mixed parameter (ICF,LAC,FR1,FR2...)
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="index">Index</param>
        /// <param name="mnemonic">Parameter mnemo</param>
        /// <param name="result">Mnemo of Mix Mnemos</param>
        public void GetOneListMnemonic(System.IntPtr pIPam, Int32 index, string mnemonic, ref System.IntPtr result)
        {
            // As with GetUnitMnemonic, failure is silent. Set result to IntPtr.Zero first so that
            // failure can be detected.
            try
            {
                WrapperFunctions.get_one_list_mnemonic get_one_list_mnemonic = GetDelegateInstance(typeof(WrapperFunctions.get_one_list_mnemonic)) as WrapperFunctions.get_one_list_mnemonic;

                if (get_one_list_mnemonic != null)
                {
                    get_one_list_mnemonic(pIPam, index, mnemonic, ref result);
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        ///  Gets possible list of values
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="number_of_values">Number of values</param>
        /// <param name="values_buffer">Values buffer</param>
        /// <param name="logical_address">Logical Address</param>
        public bool GetPossibleListValues(IntPtr pIPam, ref int number_of_values, ref IntPtr values_buffer, string logical_address)
        {
            // values_buffer is passed in and out. The native side may replace the pointer, and
            // number_of_values tells how many entries it holds.
            bool returnedValue = false;
            try
            {
                WrapperFunctions.get_possible_list_values get_possible_list_values = GetDelegateInstance(typeof(WrapperFunctions.get_possible_list_values)) as WrapperFunctions.get_possible_list_values;

                if (get_possible_list_values != null)
                {
                    returnedValue = get_possible_list_values(pIPam, ref number_of_values, ref values_buffer, logical_address);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }
        /// <summary>
        /// Gets the number of possible mnemonics for a given mixed parameter (ICF,LAC,FR1,FR2...)
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="out_number_of_mnemonics">Number of possible mnemonics</param>
        public bool GetNumberOfMixedMnemonics(IntPtr pIPam, ref int out_number_of_mnemonics, string mnemonic)
        {
            // If false is returned, out_number_of_mnemonics is left unchanged. Callers that loop
            // up to this count should start it at 0.
            bool returnedValue = false;
            try
            {
                WrapperFunctions.get_number_of_mixed_mnemonics get_number_of_mixed_mnemonics = GetDelegateInstance(typeof(WrapperFunctions.get_number_of_mixed_mnemonics)) as WrapperFunctions.get_number_of_mixed_mnemonics;

                if (get_number_of_mixed_mnemonics != null)
                {

                    returnedValue = get_number_of_mixed_mnemonics(pIPam, ref out_number_of_mnemonics, mnemonic);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }
        /// <summary>
        /// Gets the specific values associated to each parameters from the mixed (ICF for instance)
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="out_specific_value">Specific value</param>
        /// <param name="index">Index</param>
        /// <param name="mnemonic">Parameter mnemo</param>
        public IntPtr GetOneMixedSpecificValue(IntPtr pIPam, ref ushort out_specific_value, int index, string mnemonic)
        {
            // The returned pointer comes from native code and is not interpreted here. Zero also
            // stands for any failure on the managed side.
            IntPtr returnedValue = System.IntPtr.Zero;
            try
            {
                WrapperFunctions.get_one_mixed_specific_value get_one_mixed_specific_value = GetDelegateInstance(typeof(WrapperFunctions.get_one_mixed_specific_value)) as WrapperFunctions.get_one_mixed_specific_value;

                if (get_one_mixed_specific_value != null)
                {
                    returnedValue = get_one_mixed_specific_value(pIPam, ref out_specific_value, index, mnemonic) ;
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }
        /// <summary>
        /// Gets the parameters modified during the last writing of a parameter value
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <returns>Modified values</returns>
        public System.IntPtr GetParametersModifiedDuringTheLastWritingOfParameterValue(IntPtr pIPam)
        {
            // The result reflects only the most recent native write. Call this right after
            // WriteValue, before the next write replaces it.
            System.IntPtr returnedValue = System.IntPtr.Zero;
            try
            {
                WrapperFunctions.get_parameters_modified_during_the_last_writing_of_parameter_value get_parameters_modified_during_the_last_writing_of_parameter_value = GetDelegateInstance(typeof(WrapperFunctions.get_parameters_modified_during_the_last_writing_of_parameter_value)) as WrapperFunctions.get_parameters_modified_during_the_last_writing_of_parameter_value;

                if (get_parameters_modified_during_the_last_writing_of_parameter_value != null)
                {
                    returnedValue = get_parameters_modified_during_the_last_writing_of_parameter_value(pIPam);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }
        /// <summary>
        /// Gets the visibility of the parameter assigned during the last writing of a parameter value
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        public System.IntPtr GetVisibilityModifiedDuringLastWritingOfParameter(System.IntPtr pIPam)
        {System.IntPtr returnedValue = System.IntPtr.Zero;
            try
            {

                WrapperFunctions.get_visibility_modified_during_the_last_writing_of_parameter get_visibility_modified_during_the_last_writing_of_parameter = GetDelegateInstance(typeof(WrapperFunctions.get_visibility_modified_during_the_last_writing_of_parameter)) as WrapperFunctions.get_visibility_modified_during_the_last_writing_of_parameter;

                if (get_visibility_modified_during_the_last_writing_of_parameter != null)
                {
                    returnedValue = get_visibility_modified_during_the_last_writing_of_parameter(pIPam);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }
        /// <summary>
        /// Sets a modification of parameters values
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="paramList">Parameter List</param>
        /// <param name="paramListLength">Parameter Length</param>
        public bool SetCompatibleData(IntPtr pIPam, uint[] paramList, int paramListLength)
        {
            // paramListLength is passed on as given. It should not be more than paramList.Length,
            // because the native side reads that many entries.
            bool returnedValue = false;
            try
            {
                WrapperFunctions.set_compat_data_values set_compat_data_values = GetDelegateInstance(typeof(WrapperFunctions.set_compat_data_values)) as WrapperFunctions.set_compat_data_values;

                if (set_compat_data_values != null)
                {
                    returnedValue = set_compat_data_values(pIPam, paramList, paramListLength);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;

        }
        /// <summary>
        /// Writes a new value for this given parameter
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="valueOfParam">Value assigned to parameter</param>
        /// <param name="mnemonic">Parameter Mnemo</param>
        public bool WriteValue(IntPtr pIPam, uint valueOfParam, string mnemonic)
        {
            // The value is sent as uint. Signed values must already be in two's complement form.
            bool returnedValue = false;
            try
            {
                WrapperFunctions.write_value write_value = GetDelegateInstance(typeof(WrapperFunctions.write_value)) as WrapperFunctions.write_value;

                if (write_value != null)
                {
                    returnedValue = write_value(pIPam, valueOfParam, mnemonic);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }

        /// <summary>
        /// Resets To factory settings
        /// </summary>
        /// <param name="pamInstance"></param>
        public bool BackToFactorySettings(IntPtr pamInstance)
        {
            // Returns false if the export is missing or an exception occurs. In that case the
            // parameter values are not reset.
            bool returnedValue = false;
            try
            {
                WrapperFunctions.back_to_factory_settings back_to_factory_settings = GetDelegateInstance(typeof(WrapperFunctions.back_to_factory_settings)) as WrapperFunctions.back_to_factory_settings;

                if (back_to_factory_settings != null)
                {
                    returnedValue = back_to_factory_settings(pamInstance);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }
        /// <summary>
        /// Disables consistency verification between parameters when assigning values, to ensure a consistent tuning
        /// </summary>
        /// <param name="pamInstance">Application instance</param>
        public bool DisableConsistency(IntPtr pamInstance)
        {
            // While consistency is disabled, writes are not checked against each other. Callers
            // should call EnableConsistency again once the batch of writes is done.
            bool returnedValue = false;
            try
            {
                WrapperFunctions.disable_consistency disable_consistency = GetDelegateInstance(typeof(WrapperFunctions.disable_consistency)) as WrapperFunctions.disable_consistency;

                if (disable_consistency != null)
                {
                     returnedValue = disable_consistency(pamInstance);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }
        /// <summary>
        /// Enables consistency verification between parameters when assigning values
        /// </summary>
        /// <param name="pamInstance">Application instance</param>
        public bool EnableConsistency(IntPtr pamInstance)
        {
            bool returnedValue = false;
            try
            {
                WrapperFunctions.enable_consistency enable_consistency = GetDelegateInstance(typeof(WrapperFunctions.enable_consistency)) as WrapperFunctions.enable_consistency;

                if (enable_consistency != null)
                {
                    returnedValue = enable_consistency(pamInstance);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;
        }
        /// <summary>
        /// Reads this parameter value
        /// </summary>
        /// <param name="pIPam">Application instance</param>
        /// <param name="out_value_of_parameter">Value of the parameter</param>
        /// <param name="mnemonic">Parameter mnemo</param>
        public bool ReadValue(IntPtr pIPam, ref UInt32 out_value_of_parameter, string mnemonic)
        {
            // If false is returned, out_value_of_parameter keeps the caller's value. Check the
            // return value before using it.
            bool returnedValue = false;
            try
            {
                WrapperFunctions.read_value read_value = GetDelegateInstance(typeof(WrapperFunctions.read_value)) as WrapperFunctions.read_value;

                if (read_value != null)
                {

                    returnedValue = read_value(pIPam, ref out_value_of_parameter, mnemonic);
                }
            }
            catch (Exception)
            {
            }
            return returnedValue;

        }

        #endregion WrapperLib functions
        #region Private functions
        /// <summary>
        /// Create the delegated instance from the function pointer
        /// </summary>
        /// <returns>The delegated instance</returns>
        private object GetDelegateInstance(Type delegateType)
        {
            // A new delegate is built on every call, and nothing is cached. The lookup cost is
            // paid on every parameter read or write.
            IntPtr functionAddress = IntPtr.Zero;
            object returnedDelegateInstance = null;

            // Get the function address from kernel
            functionAddress = CommonDtmShared.Common.LibraryManager.GetProcAddress(_wrapperDllHandle, delegateType.Name);

            // Marshal.GetDelegateForFunctionPointer throws when the address is zero. That happens
            // when the export is missing, so the exception goes to the caller's catch, and the "!=
            // null" checks after the "as" casts never see a null from this path.
            returnedDelegateInstance = Marshal.GetDelegateForFunctionPointer(functionAddress, delegateType);
            return returnedDelegateInstance;
        }
        #endregion Private functions
    }
}
