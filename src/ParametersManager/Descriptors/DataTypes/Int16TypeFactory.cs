namespace ParametersManager.Descriptors.DataTypes
{
    /// <summary>
    /// Builds Int16 types; _Int16Type is the shared plain type.
    /// </summary>
    public sealed class Int16TypeFactory : DataTypeFactory
    {
        public static readonly Int16Type _Int16Type = new Int16Type("Int16");

        public Int16TypeFactory()
            : base("Int16")
        {
        }

        public override IDataType InstantiateDataType(string dataTypeId)
        {
            return new Int16Type(dataTypeId);
        }
    }
}
