namespace ParametersManager.Valorizations.Attributes
{
    using ParametersManager.Descriptors.DataTypes;

    /// <summary>
    /// Int32 attribute.
    /// </summary>
    public class Int32Attribute : NumericAttribute<int>
    {
        public Int32Attribute(IDataType myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }
    }
}
