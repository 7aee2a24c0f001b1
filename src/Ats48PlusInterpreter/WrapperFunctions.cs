using System;
using System.Runtime.InteropServices;

namespace Ats48PlusInterpreter
{
    /// <summary>
    /// Contains all Ats48 Plus functions
    /// </summary>
    public class WrapperFunctions
    {
        /// <summary>
        /// Resets to factory settings
        /// </summary>
        /// <param name="pIPam"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool back_to_factory_settings(System.IntPtr pIPam);

        /// <summary>
        /// Disables consistency verification between parameters when assigning values, to ensure a consistent tuning
        /// </summary>
        /// <param name="pIPam"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool disable_consistency(System.IntPtr pIPam);

        /// <summary>
        /// Enables consistency verification between parameters when assigning values
        /// </summary>
        /// <param name="pIPam"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool enable_consistency(System.IntPtr pIPam);

        /// <summary>
        /// Gets all parameters mnemos
        /// </summary>
        /// <param name="pIPam"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr get_all_parameters_mnemos(System.IntPtr pIPam);

        /// <summary>
        /// Gets the default value of this parameter
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="default_value"></param>
        /// <param name="mnemonic"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool get_default_value(System.IntPtr pIPam, ref uint default_value, [In()][MarshalAs(UnmanagedType.LPStr)] string mnemonic);

        /// <summary>
        /// Gets decimal number of one given parameter (by mnemonic)
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="out_number_of_decimals"></param>
        /// <param name="mnemonic"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool get_number_of_decimals(System.IntPtr pIPam, ref int out_number_of_decimals, [In()][MarshalAs(UnmanagedType.LPStr)] string mnemonic);

        /// <summary>
        /// Gets the number of possible mnemonics for a given mixed parameter (ICF,LAC,FR1,FR2...)
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="out_number_of_mnemonics"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool get_number_of_mixed_mnemonics(System.IntPtr pIPam, ref int out_number_of_mnemonics, [In()][MarshalAs(UnmanagedType.LPStr)] string mnemonic);

        /// <summary>
        /// Gets one possible mnemonic for a given (index) mixed parameter (ICF,LAC,FR1,FR2...)
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="index"></param>
        /// <param name="mnemonic"></param>
        /// <param name="result"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void get_one_list_mnemonic(System.IntPtr pIPam, Int32 index, [In()][MarshalAs(UnmanagedType.LPStr)] String mnemonic, ref System.IntPtr result);

        /// <summary>
        /// Gets the specific values associated to each parameters from the mixed (ICF for instance)
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="out_specific_value"></param>
        /// <param name="index"></param>
        /// <param name="mnemonic"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate System.IntPtr get_one_mixed_specific_value(System.IntPtr pIPam, ref ushort out_specific_value, Int32 index, [In()][MarshalAs(UnmanagedType.LPStr)] String mnemonic);

        /// <summary>
        /// Gets the visibility of the given parameter
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="parameterHmiId"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool get_parameter_visibility(System.IntPtr pIPam, [In()][MarshalAs(UnmanagedType.LPStr)] String parameterHmiId);

        /// <summary>
        /// Gets the parameters modified during the last writing of a parameter value
        /// </summary>
        /// <param name="pIPam"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr get_parameters_modified_during_the_last_writing_of_parameter_value(System.IntPtr pIPam);

        /// <summary>
        /// Gets possible list of values
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="number_of_values"></param>
        /// <param name="values_buffer"></param>
        /// <param name="logical_address"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool get_possible_list_values(System.IntPtr pIPam, ref int number_of_values, [In(), Out()] ref IntPtr values_buffer, [In()][MarshalAs(UnmanagedType.LPStr)] string logical_address);

        /// <summary>
        /// Gets minimum and maximum of one given parameter (by mnemonic)
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="minimum"></param>
        /// <param name="maximum"></param>
        /// <param name="mnemonic"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool get_range(System.IntPtr pIPam, ref uint minimum, ref uint maximum, [In()][MarshalAs(UnmanagedType.LPStr)] string mnemonic);

        /// <summary>
        /// Gets parameter type, safety type and storage type of one given parameter (by mnemonic)
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="out_parameter_type"></param>
        /// <param name="out_safety_type"></param>
        /// <param name="out_storage_type"></param>
        /// <param name="mnemonic"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool get_types(System.IntPtr pIPam, ref int out_parameter_type, ref int out_safety_type, ref int out_storage_type, [In()][MarshalAs(UnmanagedType.LPStr)] string mnemonic);

        /// <summary>
        /// Gets the unit mnemonic of the given parameter
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="mnemonic"></param>
        /// <param name="result"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate void get_unit_mnemonic(System.IntPtr pIPam, String mnemonic, ref System.IntPtr result);

        /// <summary>
        /// Gets the visibility of the parameter assigned during the last writing of a parameter value
        /// </summary>
        /// <param name="pIPam"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr get_visibility_modified_during_the_last_writing_of_parameter(System.IntPtr pIPam);

        /// <summary>
        /// Gets signed value of this parameter
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="out_is_signed"></param>
        /// <param name="mnemonic"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool is_signed(System.IntPtr pIPam, ref bool out_is_signed, [In()][MarshalAs(UnmanagedType.LPStr)] string mnemonic);

        /// <summary>
        /// Gets the loading of the description of parameters
        /// </summary>
        /// <param name="pPam"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool load_device_description(System.IntPtr pPam);

        /// <summary>
        /// Creates a GPPam instance
        /// </summary>
        /// <param name="dllPath"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate IntPtr pam_create_instance([In()][MarshalAs(UnmanagedType.LPStr)] String dllPath);

        /// <summary>
        /// Destroys GPPam instance
        /// </summary>
        /// <param name="pPam"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate uint pam_destroy_instance(IntPtr pPam);

        /// <summary>
        /// Reads this parameter value
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="out_value_of_parameter"></param>
        /// <param name="mnemonic"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool read_value(System.IntPtr pIPam, ref uint out_value_of_parameter, [In()][MarshalAs(UnmanagedType.LPStr)] string mnemonic);

        /// <summary>
        /// Sets a modification of parameters values
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="in_param_values_list"></param>
        /// <param name="number_of_values"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool set_compat_data_values(System.IntPtr pIPam, uint[] in_param_values_list, Int32 number_of_values);

        /// <summary>
        /// Writes a new value for this given parameter
        /// </summary>
        /// <param name="pIPam"></param>
        /// <param name="value_of_parameter"></param>
        /// <param name="mnemonic"></param>
        [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
        public delegate bool write_value(System.IntPtr pIPam, uint value_of_parameter, [In()][MarshalAs(UnmanagedType.LPStr)] string mnemonic);
    }
}
