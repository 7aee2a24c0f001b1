namespace ParametersManager.Descriptors.DataTypes.Mixed
{
    using ParametersManager.Descriptors.DataTypes.Enums;
    using ParametersManager.Valorizations.Attributes;

    /// <summary>
    /// Abstract class representing a mixed type : union of an enum type and a numeric type.
    /// </summary>
    public abstract class AbstractMixedType : DataType, IDataTypeChildAccess, IEnumDerivedType
    {
        /// <summary>
        /// Constructor of the AbstractMixedType class.
        /// </summary>
        /// <param name="myId">The id of this mixed type.</param>
        public AbstractMixedType(string myId)
            : base(myId)
        {
        }

        /// <summary>
        /// Constructor of the AbstractMixedType class.
        /// </summary>
        /// <param name="myId">The id of this mixed type.</param>
        /// <param name="myDefaultValue">The value of this mixed type default.</param>
        /// <param name="myRange">The range of this mixed type.</param>
        public AbstractMixedType(string myId, string myDefaultValue, string myRange)
            : base(myId, myDefaultValue, myRange)
        {
        }

        /// <summary>
        /// Gets the inner attribute associated to specified id.
        /// </summary>
        /// <param name="attributeId">The attribute id to find.</param>
        /// <returns>The attribute associated to specified id.</returns>
        public abstract IAttribute GetInnerAttribute(string attributeId);

        /// <summary>
        /// Gets the type of the inner attribute.
        /// </summary>
        /// <returns>The attribute type.</returns>
        public abstract IDataType GetInternalType();
    }
}
