namespace ParametersManager.Descriptors.DataTypes
{
    /// <summary>
    /// Gives the free-text type; every string type shares one instance.
    /// </summary>
    public sealed class StringTypeFactory : DataTypeFactory
    {
        public static readonly StringType _StringType = new StringType();

        public StringTypeFactory()
            : base(StringTypeConstants._Name)
        {
        }

        public override IDataType InstantiateDataType(string dataTypeId)
        {
            return _StringType;
        }
    }
}
