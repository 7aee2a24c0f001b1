namespace ParametersManager.Descriptors.DataTypes.Enums
{
    using ParametersManager.Valorizations.Attributes;


    /// <summary>
    /// Abstract class representing an enum type.
    /// </summary>
    public abstract class AbstractEnumType : DataType, IDataTypeChildAccess, IEnumDerivedType
    {
        #region Field
        /// <summary>
        /// The data type of the enum values.
        /// </summary>
        protected DataType internalType;
        #endregion Field

        /// <summary>
        /// Constructor of the AbstractEnumType class.
        /// </summary>
        /// <param name="myId">The id of this enum type.</param>
        public AbstractEnumType(string myId)
            : base(myId)
        {
        }

        /// <summary>
        /// Constructor of the AbstractEnumType class.
        /// </summary>
        /// <param name="myId">The id of this enum type.</param>
        /// <param name="myDefaultValue">The value of this enum type default.</param>
        /// <param name="myRange">The range of this enum type.</param>
        public AbstractEnumType(string myId, string myDefaultValue, string myRange)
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
        /// Gets the corresponding enum code from a possible enum value depending on concrete data type.
        /// </summary>
        /// <param name="possibleValue">The possible value.</param>
        /// <returns>The corresponding enum code, null if not found.</returns>
        public abstract string GetCodeFromPossibleValue(object possibleValue);

        /// <summary>
        /// Gets the type of the inner attribute.
        /// </summary>
        /// <returns>The attribute type.</returns>
        public IDataType GetInternalType()
        {
            // Set by derived constructors; it is the type used to build item values, causes and
            // remedies.
            return this.internalType;
        }
    }
}
