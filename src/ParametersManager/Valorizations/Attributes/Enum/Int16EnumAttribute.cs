namespace ParametersManager.Valorizations.Attributes.Enum
{
    using ParametersManager.Descriptors.DataTypes.Enums;

    /// <summary>
    /// Named-list attribute whose item values are Int16 numbers.
    /// </summary>
    public sealed class Int16EnumAttribute : EnumAttribute<short>
    {
        public Int16EnumAttribute(EnumType<short> myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }
    }
}
