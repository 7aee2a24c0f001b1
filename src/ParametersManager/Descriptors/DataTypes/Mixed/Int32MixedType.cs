namespace ParametersManager.Descriptors.DataTypes.Mixed
{
    using ParametersManager.Descriptors.DataTypes.Enums;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Mixed;

    /// <summary>
    /// Mixed type whose numeric part is 32-bit signed and whose named list holds int values.
    /// </summary>
    internal class Int32MixedType : MixedType<int>
    {
        /// <summary>
        /// Constructor of the Int32MixedType class.
        /// </summary>
        /// <param name="myId">The id of this Int32 mixed type.</param>
        public Int32MixedType(string myId)
            : base(myId, Int32TypeFactory._Int32Type, new Int32EnumType("Enum"))
        {
        }

        /// <summary>
        /// Instantiates an attribute from this data type.
        /// </summary>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="asConstant">Specifies if this attribute is considered as constant, even by parameter manager operations.</param>
        /// <param name="initialValue">The initial value.</param>
        /// <returns>The instantiated attribute.</returns>
        public override Attribute InstantiateAttribute(string attributeId, bool asConstant, string initialValue)
        {
            // The attribute is bound to this type so it can use both the list codes and the
            // numeric part.
            Attribute instantiateAttribute = new Int32MixedAttribute(this, attributeId, asConstant, initialValue);
            return instantiateAttribute;
        }
    }
}
