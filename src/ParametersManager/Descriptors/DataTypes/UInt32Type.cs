namespace ParametersManager.Descriptors.DataTypes
{
    using ParametersManager.Valorizations.Attributes;
    using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

    /// <summary>
    /// UInt32 values, from uint.MinValue to uint.MaxValue unless the model gives a narrower range.
    /// </summary>
    public class UInt32Type : NumericType<uint>
    {
        public UInt32Type(string myId)
            : base(myId, "0", "+[" + uint.MinValue + ";" + uint.MaxValue + "]")
        {
        }

        public override Attribute InstantiateAttribute(string attributeId, bool asConstant, string initialValue)
        {
            return new UInt32Attribute(this, attributeId, asConstant, initialValue);
        }
    }
}
