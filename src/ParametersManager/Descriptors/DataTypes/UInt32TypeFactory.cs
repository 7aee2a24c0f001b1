namespace ParametersManager.Descriptors.DataTypes
{
    /// <summary>
    /// Builds UInt32 types; _UInt32Type is the shared plain type.
    /// </summary>
    public sealed class UInt32TypeFactory : DataTypeFactory
    {
        public static readonly UInt32Type _UInt32Type = new UInt32Type("UInt32");

        public UInt32TypeFactory()
            : base("UInt32")
        {
        }

        public override IDataType InstantiateDataType(string dataTypeId)
        {
            return new UInt32Type(dataTypeId);
        }
    }
}
