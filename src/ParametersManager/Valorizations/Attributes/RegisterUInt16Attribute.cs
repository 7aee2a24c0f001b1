namespace ParametersManager.Valorizations.Attributes
{
    using ParametersManager.Descriptors.DataTypes;

    /// <summary>
    /// Register attribute of UInt16 width.
    /// </summary>
    public sealed class RegisterUInt16Attribute : RegisterAttribute<ushort>
    {
        public RegisterUInt16Attribute(IDataType myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }
    }
}
