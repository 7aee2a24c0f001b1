namespace CommonParameterTemplates
{
    /// <summary>
    /// A parameter as the drive's interpreter describes it: its mnemonic, type, values and unit.
    /// </summary>
    public class DtmParameter
    {
        /// <summary>
        /// The kind of a parameter. The handlers name the kinds in several ways; each other name
        /// stands for one of the first eight.
        /// </summary>
        public enum EnumType
        {
            /// <summary>A numerical value.</summary>
            Simple,
            /// <summary>A numerical value with named values.</summary>
            Mixed,
            /// <summary>A list of named values.</summary>
            Enumerate,
            /// <summary>A list of named values coded on bits.</summary>
            SpecializedEnumerate,
            /// <summary>A register, read and written as a raw number.</summary>
            Register,
            /// <summary>A value with decimals.</summary>
            Decimal,
            /// <summary>A numerical value chosen from a list of values.</summary>
            NumericalList,
            /// <summary>A parameter of no kind the interpreter knows, with no range.</summary>
            None,

            Numeric = Simple,
            Integer = Simple,
            STANDARD = Simple,
            Hexa = Mixed,
            Mixte = Mixed,
            APPLICATIVE = Mixed,
            Enumerated = Enumerate,
            Enum = Enumerate,
            ENUM = Enumerate,
            Bitfield = SpecializedEnumerate,
            Bool = SpecializedEnumerate,
            OEM = SpecializedEnumerate,
            String = Register,
            STANDARD_READ_ONLY = Register,
            Float = Decimal,
            NUM = Simple,
            eNUMERICAL = Simple,
            MIXED = Mixed,
            eMIXED_LIST = Mixed,
            eMNEMONICAL = Enumerate,
            ENUM_BIT = SpecializedEnumerate,
            eBOOLEAN = SpecializedEnumerate,
            BooleanType = SpecializedEnumerate,
            Special = SpecializedEnumerate,
            MixedEnumType = Mixed,
            EnumType = Enumerate,
            REGISTER = Register,
            eNUMERICAL_ASSOCIATED_TO_A_LIST = NumericalList,
            MultipleEnumType = NumericalList,
            Enumerations = NumericalList,
            NONE = None,
            eNONE = None
        }

        /// <summary>Whether a value is read as a signed or an unsigned number.</summary>
        public enum EnumValueType
        {
            eSIGNED,
            eUNSIGNED
        }

        public string Mnemo { get; set; }

        public EnumType Type { get; set; }

        public long CurrentValue { get; set; }

        public long DefaultValue { get; set; }

        public long MinimumValue { get; set; }

        public long MaximumValue { get; set; }

        public string Unit { get; set; }

        public uint NbDecimal { get; set; }

        public bool IsSigned { get; set; }

        public EnumValueType ValueType { get; set; }

        /// <summary>The values of a list parameter, by name, and the dictionary the names come from.</summary>
        public System.Collections.Generic.Dictionary<string, int> PossibleValues { get; set; }

        public string PossibleValuesDicoName { get; set; }
    }
}
