namespace ParametersManager.Descriptors.DataTypes.Enums
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Builds named-list types; the "base" numeric name picks the type of the item values.
    /// </summary>
    internal sealed class EnumTypeFactory : DataTypeFactory
    {
        public EnumTypeFactory()
            : base("Enum")
        {
        }

        public IDataType InstantiateDataType(string dataTypeId, string dataTypeBase)
        {
            switch (dataTypeBase)
            {
                case "UInt16": return new UInt16EnumType(dataTypeId);
                case "Int16": return new Int16EnumType(dataTypeId);
                case "Int32": return new Int32EnumType(dataTypeId);
                case "UInt32": return new UInt32EnumType(dataTypeId);
                default:
                    throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, "Unknown base type ({0}) for an enum data type.", dataTypeBase));
            }
        }

        /// <summary>Without a base the item values are 16-bit unsigned numbers.</summary>
        public override IDataType InstantiateDataType(string dataTypeId)
        {
            return new UInt16EnumType(dataTypeId);
        }
    }
}
