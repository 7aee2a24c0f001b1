namespace ParametersManager.Descriptors.DataTypes.Enums
{
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Enum;

    /// <summary>
    /// List type whose item values are 16-bit signed numbers.
    /// </summary>
    internal class Int16EnumType : EnumType<short>
    {
        /// <summary>
        /// Constructor of the Int16EnumType class.
        /// </summary>
        /// <param name="myId">The id of this Int16 enum type.</param>
        public Int16EnumType(string myId)
            : base(myId, Int16TypeFactory._Int16Type)
        {
        }

        /// <summary>
        /// Instantiates a specific enum attribute from this enum type.
        /// </summary>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="asConstant">Specifies if this attribute is considered as constant, even by parameter manager operations.</param>
        /// <param name="initialValue">The initial value.</param>
        /// <returns>The instantiated attribute.</returns>
        protected override Attribute InstantiateSpecificEnum(string attributeId, bool asConstant, string initialValue)
        {
            // The attribute keeps a reference to this type to resolve its codes.
            Attribute temp = new Int16EnumAttribute(this, attributeId, asConstant, initialValue);
            return temp;
        }
    }
}
