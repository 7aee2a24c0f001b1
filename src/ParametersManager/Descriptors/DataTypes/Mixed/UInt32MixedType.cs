namespace ParametersManager.Descriptors.DataTypes.Mixed
{
    using ParametersManager.Descriptors.DataTypes.Enums;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Mixed;

    /// <summary>
    /// Mixed type whose numeric part is 32-bit unsigned and whose named list holds uint values.
    /// </summary>
    internal class UInt32MixedType : MixedType<uint>
    {
        /// <summary>
        /// Constructor of the UInt32MixedType class.
        /// </summary>
        /// <param name="myId">The id of this UInt32 mixed type.</param>
        public UInt32MixedType(string myId)
            : base(myId, UInt32TypeFactory._UInt32Type, new UInt32EnumType("Enum"))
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
            Attribute instantiateAttribute = new UInt32MixedAttribute(this, attributeId, asConstant, initialValue);
            return instantiateAttribute;
        }
    }
}
