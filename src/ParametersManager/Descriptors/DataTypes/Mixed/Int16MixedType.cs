namespace ParametersManager.Descriptors.DataTypes.Mixed
{
    using ParametersManager.Descriptors.DataTypes.Enums;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Mixed;

    /// <summary>
    /// Mixed type whose numeric part is 16-bit signed and whose named list holds short values.
    /// </summary>
    public class Int16MixedType : MixedType<short>
    {
        /// <summary>
        /// Constructor of the Int16MixedType class.
        /// </summary>
        /// <param name="myId">The id of this Int16 mixed type.</param>
        public Int16MixedType(string myId)
            : base(myId, Int16TypeFactory._Int16Type, new Int16EnumType("Enum"))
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
            Attribute instantiateAttribute = new Int16MixedAttribute(this, attributeId, asConstant, initialValue);
            return instantiateAttribute;
        }
    }
}
