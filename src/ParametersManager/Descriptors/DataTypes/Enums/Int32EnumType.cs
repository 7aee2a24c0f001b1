namespace ParametersManager.Descriptors.DataTypes.Enums
{
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Enum;

    /// <summary>
    /// List type whose item values are 32-bit signed numbers.
    /// </summary>
    internal class Int32EnumType : EnumType<int>
    {
        /// <summary>
        /// Constructor of the Int32EnumType class.
        /// </summary>
        /// <param name="myId">The id of this Int32 enum type.</param>
        public Int32EnumType(string myId)
            : base(myId, Int32TypeFactory._Int32Type)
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
            Attribute temp = new Int32EnumAttribute(this, attributeId, asConstant, initialValue);
            return temp;
        }
    }
}
