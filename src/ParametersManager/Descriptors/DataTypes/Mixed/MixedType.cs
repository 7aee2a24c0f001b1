namespace ParametersManager.Descriptors.DataTypes.Mixed
{
    using ParametersManager.Descriptors.DataTypes.Enums;
    using ParametersManager.Valorizations.Attributes;
    using System;
    using System.Xml;

    /// <summary>
    /// A value of this type is either a code from the named list or a plain number; the list is
    /// always tried first.
    /// </summary>
    public abstract class MixedType<BaseType> : AbstractMixedType where BaseType : IComparable
    {
        #region Attribute ValueChangedHandler
        /// <summary>
        /// Forwarded from the inner list so subscribers of the mixed type learn when an item label
        /// changes.
        /// </summary>
        public delegate void OnDisplayedValueChanged(string code);

        public event OnDisplayedValueChanged DisplayedValueChanged;
        #endregion Attribute ValueChangedHandler

        private readonly EnumType<BaseType> enumDataType;
        private readonly DataType numericDataType;

        /// <summary>
        /// Stays null until Initialize has run.
        /// </summary>
        private string range;

        protected MixedType(string myId, DataType internalNumericDataType, EnumType<BaseType> internalEnumDataType) : base(myId)
        {
            this.numericDataType = internalNumericDataType;
            this.enumDataType = internalEnumDataType;

            // Subscribed once for the lifetime of this type; the inner list is owned by this
            // instance.
            this.enumDataType.DisplayedValueChanged += this.enumDataType_DisplayedValueChanged;
        }

        /// <summary>
        /// Gets the mixed type range.
        /// </summary>
        /// <returns>The mixed type range.</returns>
        public override string GetRange()
        {
            lock (this)
            {
                return this.range;
            }
        }

        /// <summary>
        /// Handles the DisplayedValueChanged event of the EnumDataType.
        /// </summary>
        /// <param name="code">The code of the enumeration item.</param>
        private void enumDataType_DisplayedValueChanged(string code)
        {
            if (this.DisplayedValueChanged != null)
            {
                // The item code is passed on as is, so listeners get the same code the inner list
                // reports.
                this.DisplayedValueChanged(code);
            }
        }

        #region Properties
        /// <summary>
        /// Gets the numeric data type part of the mixed type.
        /// </summary>
        public DataType NumericDataType
        {
            get
            {
                return this.numericDataType;
            }
        }

        /// <summary>
        /// Gets the enumeration data type part of the mixed type.
        /// </summary>
        public EnumType<BaseType> EnumDataType
        {
            get
            {
                return this.enumDataType;
            }
        }
        #endregion Properties

        #region Attribute's manipulation
        /// <summary>
        /// Initializes the data type with XmlElement.
        /// </summary>
        /// <param name="dataTypeElement">The data type XmlElement.</param>
        public override void Initialize(XmlElement dataTypeElement)
        {
            // The list must be filled before its range is read below, or its range part would be
            // null.
            this.enumDataType.Initialize(dataTypeElement);

            string myRange = this.numericDataType.GetRange();
            // Numeric range text followed by the list range text, e.g. a numeric range then
            // "+{A§B}".
            myRange += this.enumDataType.GetRange();

            this.range = myRange;

            string innerDefaultValue = dataTypeElement.GetAttribute("defaultValue");
            if (string.IsNullOrEmpty(innerDefaultValue))
            {
                // Without a defaultValue attribute the first item's id becomes the default; an
                // element with no children throws here.
                innerDefaultValue = dataTypeElement.SelectSingleNode("*").Attributes["id"].Value;
            }
            this.SetDefaultValue(innerDefaultValue);
        }
        #endregion Attribute's manipulation

        #region Value's manipulation
        /// <summary>
        /// Indicates if the value can be parsed to create a value of this data type.
        /// </summary>
        /// <param name="value">The string value.</param>
        /// <returns>Indication if the string value can be parsed.</returns>
        public override bool CanParse(string value)
        {
            // A code wins over a number, so a code that looks numeric is kept as a code.
            bool canParse = this.enumDataType.CanParse(value);

            if (!canParse)
            {
                canParse = this.numericDataType.CanParse(value);
            }
            return canParse;
        }

        /// <summary>
        /// Gets a value of this data type from a string value.
        /// </summary>
        /// <param name="valueToParse">The string value to parse.</param>
        /// <returns>The parsed value.</returns>
        public override object ParseStringValue(string valueToParse)
        {
            object parsedValue = null;

            if (this.enumDataType.CanParse(valueToParse))
            {
                // Codes are kept as strings, not turned into their numeric values.
                parsedValue = valueToParse;
            }
            else if (this.numericDataType.CanParse(valueToParse))
            {
                // The numeric type parses through a throwaway constant attribute; the result is
                // the boxed number.
                parsedValue = this.numericDataType.InstantiateAttribute("temp", true, valueToParse).AsObject();
            }
            // Null when the text is neither a list code nor a valid number.
            return parsedValue;
        }
        #endregion Value's manipulation

        #region Attribute access
        /// <summary>
        /// Gets the inner attribute associated to specified id.
        /// </summary>
        /// <param name="attributeId">The attribute id to find.</param>
        /// <returns>The attribute associated to specified id.</returns>
        public override IAttribute GetInnerAttribute(string attributeId)
        {
            // Inner attributes belong to the list part: labels, values, causes and remedies keyed
            // by code.
            return this.enumDataType.GetInnerAttribute(attributeId);
        }

        /// <summary>
        /// Gets the type of the inner attribute.
        /// </summary>
        /// <returns>The attribute type.</returns>
        public override IDataType GetInternalType()
        {
            return this.numericDataType;
        }
        #endregion
    }
}
