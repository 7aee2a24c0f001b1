namespace ParametersManager.Valorizations.Attributes.Enum
{
    using ParametersManager.Descriptors.DataTypes.Enums;

    /// <summary>
    /// Named-list attribute whose item values are UInt32 numbers.
    /// </summary>
    public sealed class UInt32EnumAttribute : EnumAttribute<uint>
    {
        public UInt32EnumAttribute(EnumType<uint> myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }
    }
}
