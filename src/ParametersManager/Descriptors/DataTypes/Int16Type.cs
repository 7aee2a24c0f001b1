namespace ParametersManager.Descriptors.DataTypes
{
    using ParametersManager.Valorizations.Attributes;
    using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

    /// <summary>
    /// Int16 values, from short.MinValue to short.MaxValue unless the model gives a narrower range.
    /// </summary>
    public class Int16Type : NumericType<short>
    {
        public Int16Type(string myId)
            : base(myId, "0", "+[" + short.MinValue + ";" + short.MaxValue + "]")
        {
        }

        public override Attribute InstantiateAttribute(string attributeId, bool asConstant, string initialValue)
        {
            return new Int16Attribute(this, attributeId, asConstant, initialValue);
        }
    }
}
