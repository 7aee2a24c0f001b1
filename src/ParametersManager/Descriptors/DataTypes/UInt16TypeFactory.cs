namespace ParametersManager.Descriptors.DataTypes
{
    /// <summary>
    /// Builds UInt16 types; _UInt16Type is the shared plain type.
    /// </summary>
    public sealed class UInt16TypeFactory : DataTypeFactory
    {
        public static readonly UInt16Type _UInt16Type = new UInt16Type("UInt16");

        public UInt16TypeFactory()
            : base("UInt16")
        {
        }

        public override IDataType InstantiateDataType(string dataTypeId)
        {
            return new UInt16Type(dataTypeId);
        }
    }
}
