namespace ParametersManager.Valorizations.Attributes.Enum
{
    using ParametersManager.Descriptors.DataTypes.Enums;

    /// <summary>
    /// Named-list attribute whose item values are UInt16 numbers.
    /// </summary>
    public sealed class UInt16EnumAttribute : EnumAttribute<ushort>
    {
        public UInt16EnumAttribute(EnumType<ushort> myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }
    }
}
