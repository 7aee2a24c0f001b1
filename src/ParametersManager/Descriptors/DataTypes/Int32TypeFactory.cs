namespace ParametersManager.Descriptors.DataTypes
{
    /// <summary>
    /// Builds Int32 types; _Int32Type is the shared plain type.
    /// </summary>
    public sealed class Int32TypeFactory : DataTypeFactory
    {
        public static readonly Int32Type _Int32Type = new Int32Type("Int32");

        public Int32TypeFactory()
            : base("Int32")
        {
        }

        public override IDataType InstantiateDataType(string dataTypeId)
        {
            return new Int32Type(dataTypeId);
        }
    }
}
