namespace ParametersManager.Descriptors.DataTypes.Enums
{
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Enum;

    /// <summary>
    /// List type whose item values are 16-bit unsigned numbers.
    /// </summary>
    internal class UInt16EnumType : EnumType<ushort>
    {
        /// <summary>
        /// Constructor of the UInt16EnumType class.
        /// </summary>
        /// <param name="myId">The id of this UInt16 enum type.</param>
        public UInt16EnumType(string myId)
            : base(myId, UInt16TypeFactory._UInt16Type)
        {
        }


        /// <summary>
        /// Called only for codes known to this type; the attribute keeps a reference to it.
        /// </summary>
        protected override Attribute InstantiateSpecificEnum(string attributeId, bool asConstant, string initialValue)
        {
            Attribute temp = new UInt16EnumAttribute(this, attributeId, asConstant, initialValue);
            return temp;
        }
    }
}
