namespace ParametersManager.Descriptors.DataTypes
{
    using ParametersManager.Valorizations.Attributes;
    using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

    /// <summary>
    /// A list of texts, written as one text with the items separated by ';' (e.g. the modules a
    /// device of the topology loads: "data\Drive.V1;data\Drive.V2"). Every text is a list.
    /// </summary>
    public sealed class ListOfStringsType : DataType
    {
        public static readonly ListOfStringsType _ListOfStringsType = new ListOfStringsType("ListOfStrings");

        public ListOfStringsType(string myId)
            : base(myId, string.Empty, null)
        {
        }

        public override bool CanParse(string value)
        {
            return value != null;
        }

        public override object ParseStringValue(string valueToParse)
        {
            return valueToParse;
        }

        public override Attribute InstantiateAttribute(string attributeId, bool asConstant, string initialValue)
        {
            return new ListOfStringsAttribute(this, attributeId, asConstant, initialValue);
        }
    }
}
