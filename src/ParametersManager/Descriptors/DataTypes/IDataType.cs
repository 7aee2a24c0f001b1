namespace ParametersManager.Descriptors.DataTypes
{
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Ranges;

    /// <summary>
    /// Describes the values an attribute may take: how text is parsed and which range applies.
    /// </summary>
    public interface IDataType
    {
        string Id { get; }

        /// <summary>The range text of the type, in the grammar Range parses.</summary>
        string GetRange();

        /// <summary>The range built once from GetRange and shared by the type's attributes.</summary>
        Range GetDefaultRange();

        bool CanParse(string value);

        object ParseStringValue(string valueToParse);

        Attribute InstantiateAttribute(string attributeId, bool asConstant, string initialValue);

        NumericRange CreateValueRange(object minValue, object maxValue);
    }
}
