/*
 * Builds mixed data types from a base-type name. The two-argument InstantiateDataType maps
 * "UInt16", "Int16", "Int32" and "UInt32" to the matching MixedType subclass, which pairs a
 * numeric type with an enum type. Any other name throws ArgumentException, and the one-argument
 * override always returns null.
 */
namespace ParametersManager.Descriptors.DataTypes.Mixed
{
    using System;
    using System.Globalization;

    internal class MixedTypeFactoryConstants
    {
        /// <summary>
        /// The {0} placeholder receives the unrecognised base-type name, formatted with the
        /// invariant culture.
        /// </summary>
        public const string _DebugErrorMsgUnknownType = "Unknown type ({0}) for parameters manager data type factory instanciation.";
        public const string _MixedType = "Mixed";
    }

    internal sealed class MixedTypeFactory : DataTypeFactory
    {
        /// <summary>
        /// Constructor of the MixedTypeFactory class.
        /// </summary>
        public MixedTypeFactory()
            : base("Mixed")
        {
            lock (this)
            {
            }
        }

        #region IDataTypeFactory Members
        /// <summary>
        /// Instantiates a mixed type form dataTypeId and dataTypeBase.
        /// </summary>
        /// <param name="dataTypeId">The id of the data type.</param>
        /// <param name="dataTypeBase">The base type of the data type.</param>
        /// <returns>The instantiated data type.</returns>
        public IDataType InstantiateDataType(string dataTypeId, string dataTypeBase)
        {
            lock (this)
            {
                IDataType type = null;
                // The match is exact and case-sensitive: "int16", or a null base name, falls to
                // default and throws.
                switch (dataTypeBase)
                {
                    case "UInt16": type = new UInt16MixedType(dataTypeId); break;
                    case "Int16": type = new Int16MixedType(dataTypeId); break;
                    case "Int32": type = new Int32MixedType(dataTypeId); break;
                    case "UInt32": type = new UInt32MixedType(dataTypeId); break;
                    default:
                        throw new ArgumentException(string.Format(CultureInfo.InvariantCulture, MixedTypeFactoryConstants._DebugErrorMsgUnknownType, dataTypeBase));
                }
                return type;
            }
        }
        #endregion

        public override IDataType InstantiateDataType(string dataTypeId)
        {
            lock (this)
            {
                return null;
            }
        }
    }
}
