namespace ParametersManager.Descriptors.DataTypes
{
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Ranges;

    /// <summary>
    /// Holds the name, range text and shared default range of the free-text type.
    /// </summary>
    public class StringTypeConstants
    {
        public const string _Name = "String";
        /// <summary>
        /// Range text for free text; the braces hold a pattern that allows any characters.
        /// </summary>
        public const string _Range = "+{.*}";

        /// <summary>
        /// One shared default range, built once from its own StringType instance and returned by
        /// every StringType.
        /// </summary>
        public static readonly Range _DefaultRange = new Range(new StringType());
    }

    /// <summary>
    /// Free-text data type: every string is accepted and parsed to itself.
    /// </summary>
    public sealed class StringType : DataType
    {
        /// <summary>
        /// Constructor of the StringType class.
        /// </summary>
        public StringType() : base(StringTypeConstants._Name, string.Empty, StringTypeConstants._Range)
        {
        }

        /// <summary>
        /// Gets the string type range.
        /// </summary>
        /// <returns>The string type range.</returns>
        public override string GetRange()
        {
            return StringTypeConstants._Range;
        }

        /// <summary>
        /// Gets the string type default range.
        /// </summary>
        /// <returns>The string type default range.</returns>
        public override Range GetDefaultRange()
        {
            return StringTypeConstants._DefaultRange;
        }
        
        #region Attribute's manipulation.
        /// <summary>
        /// Instantiates an attribute from this data type.
        /// </summary>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="asConstant">Specifies if this attribute is considered as constant, even by parameter manager operations.</param>
        /// <param name="initialValue">The initial value.</param>
        /// <returns>The instantiated attribute.</returns>
        public override Attribute InstantiateAttribute(string attributeId, bool asConstant, string initialValue)
        {
            return new StringAttribute(this, attributeId, asConstant, initialValue);
        }
        #endregion Attribute's manipulation.

        #region Value's manipulation.
        /// <summary>
        /// Indicates if the value can be parsed to create a value of this data type.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <returns>Indication if the string value can be parsed.</returns>
        public override bool CanParse(string value)
        {
            // Any string, including an empty one, is a valid free-text value, so parsing never
            // rejects input.
            return true;
        }

        /// <summary>
        /// Gets a value of this data type from a string value.
        /// </summary>
        /// <param name="valueToParse">The string value to parse.</param>
        /// <returns>The parsed value.</returns>
        public override object ParseStringValue(string valueToParse)
        {
            // The value is returned as given; no conversion or trimming is applied.
            return valueToParse;
        }
        #endregion Value's manipulation.
    }
}
