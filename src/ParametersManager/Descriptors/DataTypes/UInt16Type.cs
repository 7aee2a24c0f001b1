namespace ParametersManager.Descriptors.DataTypes
{
    using ParametersManager.Valorizations.Attributes;
    using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

    /// <summary>
    /// UInt16 values, from ushort.MinValue to ushort.MaxValue unless the model gives a narrower range.
    /// </summary>
    public class UInt16Type : NumericType<ushort>
    {
        public UInt16Type(string myId)
            : base(myId, "0", "+[" + ushort.MinValue + ";" + ushort.MaxValue + "]")
        {
        }

        public override Attribute InstantiateAttribute(string attributeId, bool asConstant, string initialValue)
        {
            return new UInt16Attribute(this, attributeId, asConstant, initialValue);
        }
    }
}
