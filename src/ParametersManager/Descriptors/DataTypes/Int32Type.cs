namespace ParametersManager.Descriptors.DataTypes
{
    using ParametersManager.Valorizations.Attributes;
    using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

    /// <summary>
    /// Int32 values, from int.MinValue to int.MaxValue unless the model gives a narrower range.
    /// </summary>
    public class Int32Type : NumericType<int>
    {
        public Int32Type(string myId)
            : base(myId, "0", "+[" + int.MinValue + ";" + int.MaxValue + "]")
        {
        }

        public override Attribute InstantiateAttribute(string attributeId, bool asConstant, string initialValue)
        {
            return new Int32Attribute(this, attributeId, asConstant, initialValue);
        }
    }
}
