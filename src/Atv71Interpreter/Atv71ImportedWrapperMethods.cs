/*
 * Exposes the native ATV71PS2Wrapper.dll to managed code as static P/Invoke entry points, plus
 * string-returning overloads and the code sets that get_types reports. No CharSet or
 * CallingConvention is set, so the framework defaults apply: strings go out as ANSI char pointers
 * and bool results and bool ref arguments cross as 4-byte Win32 BOOL values. Every native object
 * is an opaque IntPtr. The parameter names pIPam, pIDico, pIFamily, pIAppFct and pIDicoBlock mark
 * which handle each entry point takes, and these handles come from pam_create_instance,
 * get_dictionary, get_family, get_DIC_applicative_function and get_a_block. Results other than
 * handles or counts come back through ref arguments, with a bool status as the return value.
 */
using System;
using System.Runtime.InteropServices;
using System.Security.Cryptography;

namespace Atv71Interpreter
{
    public class Atv71ImportedWrapperMethods
    {
        /// <summary>
        /// The loader resolves this bare file name at the first call into any entry point, and a
        /// missing file fails only then. Atv71ParametersManager separately checksums a file of this
        /// same name beside the executing assembly, so renaming it here means changing that path
        /// too.
        /// </summary>
        public const string WrapperPath = "ATV71PS2Wrapper.dll";

        #region PAM
        /// <summary>
        /// The returned IntPtr is the instance handle that the PAM entry points below take as their
        /// first argument, and it is not checked here, so callers test it against IntPtr.Zero
        /// themselves.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "pam_create_instance")]
        public static extern IntPtr pam_create_instance(String dllPath);

        /// <summary>
        /// Takes the pointer returned by pam_create_instance, and the handle must not be passed to
        /// any other entry point after this call.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "pam_destroy_instance")]
        public static extern bool pam_destroy_instance(IntPtr pPam);

        /// <summary>
        /// The text crosses as an ANSI char pointer while bufferSize travels as a separate int, so
        /// the caller is responsible for keeping the two consistent.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "load_device_description")]
        public static extern bool load_device_description(IntPtr pPam, string fileBuffer, int bufferSize);

        /// <summary>
        /// Returns a further IntPtr derived from the PAM handle, which is not checked here.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "get_umas_mailbox")]
        public static extern IntPtr get_umas_mailbox(IntPtr pIPam);

        /// <summary>
        /// The result is the pIDico handle that get_number_of_blocks, get_a_block, get_family and
        /// the applicative-function calls expect.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "get_dictionary")]
        public static extern IntPtr get_dictionary(IntPtr pIPam);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "disable_consistency")]
        public static extern bool disable_consistency(IntPtr pIPam);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "enable_consistency")]
        public static extern bool enable_consistency(IntPtr pIPam);

        /// <summary>
        /// The value comes before the logical address here, while read_value puts the out value
        /// first; because both are ushort, swapped arguments still compile.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "write_value")]
        public static extern bool write_value(IntPtr pIPam, ushort valueOfParameter, ushort logicalAddress);

        /// <summary>
        /// The current content of outValueOfParameter is passed in as well, and it is only
        /// meaningful as a result when the call returns true.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "read_value")]
        public static extern bool read_value(IntPtr pIPam, ref ushort outValueOfParameter, ushort logicalAddress);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "get_mnemonic")]
        private static extern bool get_mnemonic(IntPtr pIPam, ushort logicalAddress,ref IntPtr sMnemo);

        /// <summary>
        /// Calls the private overload, discards its bool status and copies the native ANSI string
        /// into a managed string with PtrToStringAnsi, so only the pointer decides the result. When
        /// the pointer stays IntPtr.Zero the method returns "" rather than null, so callers cannot
        /// tell a failed lookup from an empty mnemonic.
        /// </summary>
        public static String get_mnemonic(IntPtr pIPam, ushort logicalAddress)
        {
            String s = "";
            IntPtr sMnemo = IntPtr.Zero;
            Atv71ImportedWrapperMethods.get_mnemonic(pIPam, logicalAddress,ref sMnemo);
            if(sMnemo != IntPtr.Zero)
            {
                s = Marshal.PtrToStringAnsi(sMnemo);
            }
            return s;
        }

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "get_address")]
        public static extern bool get_address(IntPtr pIPam,ref ushort outLogicalAddress, String inMnemonic);

        /// <summary>
        /// The three ints are raw codes, read against EnumRsxParamType, EnumRsxSafeguardType and
        /// EnumRsxStorageType at the end of this class.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "get_types")]
        public static extern bool get_types(IntPtr pIPam,ref int outParameterType,ref int outSafetyType,ref int outStorageType, ushort logicalAddress);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "get_range")]
        public static extern bool get_range(IntPtr pIPam,ref ushort minimum,ref ushort maximum, ushort logicalAddress);

        /// <summary>
        /// numberOfValues and valuesBuffer are both filled through ref, and
        /// release_possible_list_values takes the pointer by ref in the same form.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "get_possible_list_values")]
        public static extern bool get_possible_list_values(IntPtr pIPam,ref int numberOfValues, ref IntPtr valuesBuffer ,ushort logicalAddress);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "release_possible_list_values")]
        public static extern void release_possible_list_values(ref IntPtr valuesBuffer);

        /// <summary>
        /// hasDefaultValue is a ref bool marshaled as a 4-byte BOOL, and defaultValue is only
        /// meaningful when it comes back true.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "get_default_value")]
        public static extern bool get_default_value(
                                                    IntPtr pIPam,
                                                    ref bool hasDefaultValue,
                                                    ref ushort defaultValue,
                                                    ushort logicalAddress
                                                    );

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "get_unit_mnemonic")]
        private static extern bool get_unit_mnemonic(IntPtr pIPam,ushort logicalAddress, ref IntPtr sUnitMnemo);

        /// <summary>
        /// Same pattern as get_mnemonic: the status is ignored and a zero pointer yields "".
        /// </summary>
        public static String get_unit_mnemonic(IntPtr pIPam, ushort logicalAddress)
        {
            String s = "";
            IntPtr sUnitMnemo = IntPtr.Zero;
            Atv71ImportedWrapperMethods.get_unit_mnemonic(pIPam, logicalAddress,ref sUnitMnemo);
            if (sUnitMnemo != IntPtr.Zero)
            {
                s = Marshal.PtrToStringAnsi(sUnitMnemo);
            }
            return s;
        }

        /// <summary>
        /// The decimal count arrives as an int through ref, and Parameter.NbDecimal holds it as
        /// uint.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "get_number_of_decimals")]
        public static extern bool get_number_of_decimals(IntPtr pIPam, ref int outNumberOfDecimals, ushort logicalAddress);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "is_signed")]
        public static extern bool is_signed(IntPtr pIPam,ref bool outIsSigned, ushort logicalAddress);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint ="get_one_list_mnemonic")]
        private static extern bool get_one_list_mnemonic(IntPtr pIPam,int index, ushort logicalAddress,ref IntPtr sMnemo);


        /// <summary>
        /// index selects one entry of the parameter's list, and a zero pointer, for example for an
        /// index past the end, yields "".
        /// </summary>
        public static String get_one_list_mnemonic(IntPtr pIPam, int index, ushort logicalAddress)
        {
            String s = "";
            IntPtr sMnemo = IntPtr.Zero;
            Atv71ImportedWrapperMethods.get_one_list_mnemonic(pIPam, index, logicalAddress, ref sMnemo);
            if (sMnemo != IntPtr.Zero)
            {
                s = Marshal.PtrToStringAnsi(sMnemo);
            }
            return s;
        }


        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint="get_number_of_mixed_mnemonics")]
        public static extern bool get_number_of_mixed_mnemonics(IntPtr pIPam, ref int outNumberOfMnemonics, ushort logicalAddress);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "get_one_mixed_specific_value")]
        private static extern bool get_one_mixed_specific_value(IntPtr pIPam, ref ushort outSpecificValue, int index, ushort logicalAddress, ref IntPtr sMnemo);

        /// <summary>
        /// Returns two results: the mnemonic as the string and the specific value through
        /// outSpecificValue, which keeps whatever it held when the native side leaves it untouched.
        /// </summary>
        public static String get_one_mixed_specific_value(IntPtr pIPam, ref ushort outSpecificValue, int index, ushort logicalAddress)
        {
            String s = "";
            IntPtr sMnemo = IntPtr.Zero;
            Atv71ImportedWrapperMethods.get_one_mixed_specific_value(pIPam, ref outSpecificValue, index, logicalAddress, ref sMnemo);
            if (sMnemo != IntPtr.Zero)
            {
                s = Marshal.PtrToStringAnsi(sMnemo);
            }
            return s;
        }

        /// <summary>
        /// The ushort result has the same underlying type as Parameter.EnumEepromgpZoneType and can
        /// be cast to that flags enum.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "get_eeprom_gp_zone_mask_value")]
        public static extern bool get_eeprom_gp_zone_mask_value(IntPtr pIPam, ref ushort eepromGpZoneValue, ushort logicalAddress);
        #endregion PAM

        #region DICO

        #region DICO

        /// <summary>
        /// Both the count and the index of get_a_block are Byte, so blocks are addressed 0 to 255,
        /// whereas families and applicative functions use int.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint="get_number_of_blocks")]
        public static extern Byte get_number_of_blocks(IntPtr pIDico);

        /// <summary>
        /// Each block handle obtained here is handed back through release_block, together with the
        /// same dictionary handle.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath,EntryPoint = "get_a_block")]
        public static extern IntPtr get_a_block(IntPtr pIDico, Byte index);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "release_block")]
        public static extern Boolean release_block(IntPtr pIDico, IntPtr pIDicoBlockToRelease);


        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "get_number_of_applicative_functions")]
        public static extern int get_number_of_applicative_functions(IntPtr pIDico);

        /// <summary>
        /// The handle returned here is the pIAppFct that get_name and the get_APF_* calls take, and
        /// it is returned through release_DIC_applicative_function.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "get_DIC_applicative_function")]
        public static extern IntPtr get_DIC_applicative_function(IntPtr pIDico, int index);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "release_DIC_applicative_function")]
        public static extern Boolean release_DIC_applicative_function(IntPtr pIDico, IntPtr pIAppFctToRelease);


        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "get_number_of_families")]
        public static extern int get_number_of_families(IntPtr pIDico);

        /// <summary>
        /// The family handle returned here feeds the get_FAM_* calls and goes back through
        /// release_family.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "get_family")]
        public static extern IntPtr get_family(IntPtr pIDico, int index);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "release_family")]
        public static extern Boolean release_family(IntPtr pIDico, IntPtr pIFamilyToRelease);

        #endregion DICO

        #region FAM
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "get_FAM_identifier")]
        public static extern ushort get_FAM_identifier(IntPtr pIFamily);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "get_FAM_number_of_parameters")]
        public static extern int get_FAM_number_of_parameters(IntPtr pIFamily);

        /// <summary>
        /// Valid indexes run from 0 to get_FAM_number_of_parameters minus one, and the address
        /// arrives through the ref argument.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "get_FAM_parameter_address_by_index")]
        public static extern Boolean get_FAM_parameter_address_by_index(IntPtr pIFamily, ref ushort outParameterAddress, int index);
        #endregion FAM

        #region APP
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "get_name")]
        private static extern Boolean get_name(IntPtr pIAppFct, ref IntPtr sName);

        /// <summary>
        /// Same pattern as get_mnemonic, applied to an applicative-function handle instead of the
        /// PAM handle.
        /// </summary>
        public static String get_name(IntPtr pIAppFct)
        {
            String s = "";
            IntPtr sMnemo = IntPtr.Zero;
            Atv71ImportedWrapperMethods.get_name(pIAppFct, ref sMnemo);
            if (sMnemo != IntPtr.Zero)
            {
                s = Marshal.PtrToStringAnsi(sMnemo);
            }
            return s;
        }

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "get_APF_identifier")]
        public static extern ushort get_APF_identifier(IntPtr pIAppFct);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "get_APF_number_of_parameters")]
        public static extern int get_APF_number_of_parameters(IntPtr pIAppFct);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "get_APF_parameter_address_by_index")]
        public static extern Boolean get_APF_parameter_address_by_index(IntPtr pIAppFct, ref ushort outParameterAddress, int index);
        #endregion APP

        #region DICO BLOCK
        /// <summary>
        /// The count is a Byte while the first logical address is UInt16, matching the ushort
        /// addresses used by the PAM calls.
        /// </summary>
        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "get_DB_number_of_parameters")]
        public static extern Byte get_DB_number_of_parameters(IntPtr pIDicoBlock);

        [DllImport(Atv71ImportedWrapperMethods.WrapperPath, EntryPoint = "get_first_parameter_logical_address")]
        public static extern UInt16 get_first_parameter_logical_address(IntPtr pIDicoBlock);
        #endregion DICO BLOCK

        #endregion DICO

        /// <summary>The parameter type codes get_types reports.</summary>
        public enum EnumRsxParamType { C_UNDEFINED = 0, C_NUM = 1, C_LIST = 2, C_MIXED = 3, C_REG = 4, C_MULTLIST = 5, C_BIT = 6 }

        /// <summary>The safeguard codes get_types reports, as Parameter.EnumSafetyType numbers them.</summary>
        public enum EnumRsxSafeguardType { C_SG_MON = 1, C_SG_SET = 2, C_SG_CONF = 3, C_SG_CMD = 4, C_SG_IDENT = 5 }

        /// <summary>The storage codes get_types reports, as Parameter.EnumStorageType numbers them.</summary>
        public enum EnumRsxStorageType { C_SAV_EEP_CUS = 1, C_SAV_EEP_POW = 2, C_SAV_EEP_CTRL = 3 }
    }
}
