namespace ParametersManager.Descriptors.DataTypes
{
    using ParametersManager.Valorizations.Attributes;
    using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

    /// <summary>
    /// True or false; "1" and "0" are read as well.
    /// </summary>
    public sealed class BooleanType : DataType
    {
        public static readonly BooleanType _BooleanType = new BooleanType("Boolean");

        public BooleanType(string myId)
            : base(myId, "false", null)
        {
        }

        public override bool CanParse(string value)
        {
            return this.ParseStringValue(value) != null;
        }

        public override object ParseStringValue(string valueToParse)
        {
            bool parsed;
            string trimmed = valueToParse?.Trim();
            if (bool.TryParse(trimmed, out parsed))
            {
                return parsed;
            }
            if (trimmed == "1" || trimmed == "0")
            {
                return trimmed == "1";
            }
            return null;
        }

        public override Attribute InstantiateAttribute(string attributeId, bool asConstant, string initialValue)
        {
            return new BooleanAttribute(this, attributeId, asConstant, initialValue);
        }
    }
}
