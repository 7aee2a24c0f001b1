namespace ParametersManager.Valorizations.Attributes.Enum
{
    using ParametersManager.Descriptors.DataTypes.Enums;

    /// <summary>
    /// Named-list attribute whose item values are Int32 numbers.
    /// </summary>
    public sealed class Int32EnumAttribute : EnumAttribute<int>
    {
        public Int32EnumAttribute(EnumType<int> myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }
    }
}
