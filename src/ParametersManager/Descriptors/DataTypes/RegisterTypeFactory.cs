namespace ParametersManager.Descriptors.DataTypes
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Builds register types; the "base" numeric name gives their width.
    /// </summary>
    internal sealed class RegisterTypeFactory : DataTypeFactory
    {
        public RegisterTypeFactory()
            : base("Register")
        {
        }

        public IDataType InstantiateDataType(string dataTypeId, string dataTypeBase)
        {
            switch (dataTypeBase)
            {
                case "UInt16": return new RegisterDataTypeTemplate<ushort>(dataTypeId, UInt16TypeFactory._UInt16Type);
                case "Int16": return new RegisterDataTypeTemplate<short>(dataTypeId, Int16TypeFactory._Int16Type);
                case "UInt32": return new RegisterDataTypeTemplate<uint>(dataTypeId, UInt32TypeFactory._UInt32Type);
                case "Int32": return new RegisterDataTypeTemplate<int>(dataTypeId, Int32TypeFactory._Int32Type);
                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Unknown base type ({0}) for a register data type.", dataTypeBase));
            }
        }

        /// <summary>Without a base a register is a 16-bit word.</summary>
        public override IDataType InstantiateDataType(string dataTypeId)
        {
            return this.InstantiateDataType(dataTypeId, "UInt16");
        }
    }
}
