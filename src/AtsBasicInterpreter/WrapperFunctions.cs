/*
 * Declares the platform-invoke entry points into a native wrapper library. pam_create_instance
 * takes a path string and returns a native handle. Every other function here takes that handle as
 * its first argument, and pam_destroy_instance receives it at the end. All imports use the cdecl
 * convention and ANSI strings. Most report success as a one-byte bool and pass their results back
 * through ref arguments or returned pointers.
 */
using System;
using System.Runtime.InteropServices;

namespace AtsBasicInterpreter
{
    /// <summary>
    /// Holds no state of its own. The native handle is the only thing linking these calls, so
    /// callers keep it and pass the same value to each function.
    /// </summary>
    public class WrapperFunctions
    {
        /// <summary>
        /// Every DllImport below names this constant. The runtime therefore finds the library by
        /// its usual search when the first of these functions is called, not when the class loads.
        /// </summary>
        public const string WrapperPath = "AtlasWrapper.dll";

        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern IntPtr pam_create_instance([MarshalAs(UnmanagedType.LPStr)] string dllPath);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern uint pam_destroy_instance(IntPtr pPam);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool load_device_description(IntPtr pPam);

        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool back_to_factory_settings(IntPtr pIPam);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool disable_consistency(IntPtr pIPam);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool enable_consistency(IntPtr pIPam);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool get_possible_list_values(IntPtr pIPam, ref int number_of_values, ref IntPtr values_buffer, string logical_address);

        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool write_value(IntPtr pIPam, uint value_of_parameter, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool read_value(IntPtr pIPam, ref uint out_value_of_parameter, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool get_types(IntPtr pIPam, ref int out_parameter_type, ref int out_safety_type, ref int out_storage_type, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool get_range(IntPtr pIPam, ref uint minimum, ref uint maximum, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool get_default_value(IntPtr pIPam, ref uint default_value, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void get_unit_mnemonic(IntPtr pIPam, [MarshalAs(UnmanagedType.LPStr)] string mnemonic, ref IntPtr result);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool get_number_of_decimals(IntPtr pIPam, ref int out_number_of_decimals, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool is_signed(IntPtr pIPam, ref bool out_is_signed, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern void get_one_list_mnemonic(IntPtr pIPam, int index, [MarshalAs(UnmanagedType.LPStr)] string mnemonic, ref IntPtr result);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool get_number_of_mixed_mnemonics(IntPtr pIPam, ref int out_number_of_mnemonics, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern IntPtr get_one_mixed_specific_value(IntPtr pIPam, ref ushort out_specific_value, int index, [MarshalAs(UnmanagedType.LPStr)] string mnemonic);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern IntPtr get_all_parameters_mnemos(IntPtr pIPam);
        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern IntPtr get_parameters_modified_during_the_last_writing_of_parameter_value(IntPtr pIPam);

        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool set_compat_data_values(IntPtr pIPam, uint[] in_param_values_list, int number_of_values);

        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        public static extern IntPtr get_visibility_modified_during_the_last_writing_of_parameter(IntPtr pIPam);

        [DllImport(WrapperPath, CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Ansi)]
        [return: MarshalAs(UnmanagedType.I1)]
        public static extern bool get_parameter_visibility(IntPtr pIPam, string parameterHmiId);
    }
}
