namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// Separators of the range grammar: "+[min;max]" for intervals, "+{a§b}" for sets, a '-' sign
    /// for forbidden parts.
    /// </summary>
    public static class AttributsConstants
    {
        public static readonly char[] rangeValueSep = { ';' };
        public static readonly char[] setValueSep = { '§' };

        public const string AttributeKind = "ATB";
        public const string PropertyKind = "PPT";
        public const string ParameterKind = "PRM";
        public const string ConfigurationKind = "CFG";
        public const string GroupKind = "GRP";
        public const string ModelKind = "MDL";
    }
}
