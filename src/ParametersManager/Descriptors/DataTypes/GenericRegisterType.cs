namespace ParametersManager.Descriptors.DataTypes
{
    /// <summary>
    /// A register: a word whose bits carry separate meanings. It is held as a number of its
    /// width, but exchanged with devices as a bit string.
    /// </summary>
    public abstract class GenericRegisterType : DataType
    {
        protected GenericRegisterType(string myId, string myDefaultValue, string myRange)
            : base(myId, myDefaultValue, myRange)
        {
        }

        /// <summary>The plain numeric type of the register's width.</summary>
        public abstract DataType ValueType { get; }
    }
}
