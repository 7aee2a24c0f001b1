namespace ParametersManager.Valorizations.Attributes
{
    using ParametersManager.Descriptors.DataTypes;

    /// <summary>
    /// Register attribute of UInt32 width.
    /// </summary>
    public sealed class RegisterUInt32Attribute : RegisterAttribute<uint>
    {
        public RegisterUInt32Attribute(IDataType myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }
    }
}
