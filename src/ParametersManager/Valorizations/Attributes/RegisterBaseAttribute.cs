namespace ParametersManager.Valorizations.Attributes
{
    using ParametersManager.Descriptors.DataTypes;

    /// <summary>
    /// Attribute of a register type.
    /// </summary>
    public abstract class RegisterBaseAttribute : Attribute
    {
        protected RegisterBaseAttribute(IDataType myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }

        /// <summary>The register's current value as a constant plain number of its width.</summary>
        public IExtendedAttribute Value => ((GenericRegisterType)this.DataType).ValueType.InstantiateAttribute(this.Id, true, this.AsString());
    }
}
