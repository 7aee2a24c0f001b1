namespace ParametersManager.Valorizations.Attributes
{
    using ParametersManager.Descriptors.DataTypes;

    /// <summary>
    /// UInt16 attribute.
    /// </summary>
    public class UInt16Attribute : NumericAttribute<ushort>
    {
        public UInt16Attribute(IDataType myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }
    }
}
