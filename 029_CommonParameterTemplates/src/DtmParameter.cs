namespace CommonParameterTemplates
{
    /// <summary>
    /// A parameter as the drive's interpreter describes it: its mnemonic, type, values and unit.
    /// </summary>
    public class DtmParameter
    {
        /// <summary>
        /// The kind of a parameter. The handlers name the kinds in several ways; each other name
        /// stands for one of the first six.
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
            Float = Decimal
        }

        public string Mnemo { get; set; }

        public EnumType Type { get; set; }

        public long CurrentValue { get; set; }

        public long DefaultValue { get; set; }

        public long MinimumValue { get; set; }

        public long MaximumValue { get; set; }

        public string Unit { get; set; }
    }
}
