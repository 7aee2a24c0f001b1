namespace ParametersManager.Descriptors.DataTypes.Enums
{
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Enum;
    using ParametersManager.Valorizations.Attributes.Ranges;
    using System;
    using System.Collections.Generic;
    using System.Xml;
    using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

    /// <summary>
    /// Named list type loaded from XML; each item code maps to a typed value, a label and an
    /// optional cause and remedy.
    /// </summary>
    public abstract class EnumType<BaseType> : AbstractEnumType
    {
        #region Field
        /// <summary>
        /// Specifies if the enum type has been initialized.
        /// </summary>
        protected bool isInitialized;

        /// <summary>
        /// The dictionary containing the item of this enum type.
        /// </summary>
        private readonly Dictionary<string, EnumItem> items;

        /// <summary>
        /// The dictionary containing the attributes used in the enum.
        /// </summary>
        private readonly Dictionary<string, IAttribute> internalAttributes;
        #endregion Field

        #region Range object
        /// <summary>
        /// The existing range.
        /// </summary>
        private string range;
        #endregion Range object

        #region Abstract methods
        /// <summary>
        /// Instantiates a specific enum attribute from this enum type.
        /// </summary>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="asConstant">Specifies if this attribute is considered as constant, even by parameter manager operations.</param>
        /// <param name="initialValue">The initial value.</param>
        /// <returns>The instantiated attribute.</returns>
        protected abstract Attribute InstantiateSpecificEnum(string attributeId, bool asConstant, string initialValue);
        #endregion Abstract methods

        #region Attribute ValueChangedHandler
        /// <summary>
        /// The Attribute ValueChanged handler delegate that is sent through the ValueChanged event.
        /// </summary>
        /// <param name="code">The code of the enumeration item.</param>
        public delegate void OnDisplayedValueChanged(string code);

        /// <summary>
        /// The Attribute ValueChanged handler.
        /// </summary>
        public event OnDisplayedValueChanged DisplayedValueChanged;
        #endregion Attribute ValueChangedHandler

        /// <summary>
        /// Constructor of the EnumType class.
        /// </summary>
        /// <param name="myId">The id of this enum type.</param>
        /// <param name="internalDataType">The data type of the enum values.</param>
        public EnumType(string myId, DataType internalDataType) : base(myId)
        {
            this.items = new Dictionary<string, EnumItem>();
            this.internalAttributes = new Dictionary<string, IAttribute>();
            // Items are added only through Initialize, which must run before lookups return
            // anything.
            this.isInitialized = false;
            this.internalType = internalDataType;
        }

        /// <summary>
        /// Gets the enum type range.
        /// </summary>
        /// <returns>The enum type range.</returns>
        public override string GetRange()
        {
            lock (this)
            {
                return this.range;
            }
        }

        /// <summary>
        /// Adds an item.
        /// </summary>
        /// <param name="itemCode">The code of the item.</param>
        /// <param name="itemValue">The value of the item.</param>
        /// <param name="itemLabel">The label of the item.</param>
        /// <param name="causeAttribute">The cause of the item.</param>
        /// <param name="remedyAttribute">The remedy of the item.</param>
        protected void AddItem(string itemCode, IAttribute itemValue, string itemLabel, IAttribute causeAttribute, IAttribute remedyAttribute)
        {
            StringAttribute itemLabelAtt;
            // Label attributes are stored under the code plus "_Label"; the label handler depends
            // on this six-character suffix.
            string labelIdKey = itemCode + "_Label";
            itemLabelAtt = (StringAttribute)StringTypeFactory._StringType.InstantiateAttribute(labelIdKey, false, itemLabel);
            // A label may hold any text, so its range is not checked.
            itemLabelAtt.RangeCheckRequired = false;
            // Adding a code twice throws here, so duplicate item ids in the XML stop
            // initialization.
            this.internalAttributes.Add(labelIdKey, itemLabelAtt);

            // The value is stored under the bare code, so a code that ends in "_Label" would clash
            // with another item's label key.
            this.internalAttributes.Add(itemCode, itemValue);

            if (causeAttribute != null)
            {
                string causeIdKey = itemCode + "_Cause";
                this.internalAttributes.Add(causeIdKey, causeAttribute);
            }

            if (remedyAttribute != null)
            {
                string remedyIdKey = itemCode + "_Remedy";
                this.internalAttributes.Add(remedyIdKey, remedyAttribute);
            }

            EnumItem newInnerItem = new EnumItem(itemLabelAtt, itemValue);

            // Items are added in XML order, so list order follows the definition.
            this.items.Add(itemCode, newInnerItem);

            // Only labels raise DisplayedValueChanged; changes to values, causes or remedies
            // don't.
            itemLabelAtt.ValueChanged += this.DisplayedLabel_ValueChanged;
        }

        /// <summary>
        /// Handles the ValueChanged event of the DisplayedLabel.
        /// </summary>
        /// <param name="sender">The method caller.</param>
        /// <param name="attribute">The event sending attribute.</param>
        private void DisplayedLabel_ValueChanged(object sender, IAttribute attribute)
        {
            foreach (KeyValuePair<string, IAttribute> pair in this.internalAttributes)
            {
                // Matched by reference, so only the label attributes registered here are found.
                if (pair.Value == attribute)
                {
                    if (this.DisplayedValueChanged == null)
                    {
                        break;
                    }

                    // Cutting the label suffix from the id.
                    string attId = pair.Key;
                    // Strips the six-character "_Label" suffix, e.g. "Fast_Label" gives "Fast".
                    string code = attId.Remove(attId.Length - 6, 6);

                    this.DisplayedValueChanged(code);

                    return;
                }
            }
        }

        #region Retrieving item
        /// <summary>
        /// Gets the value from a displayed value.
        /// </summary>
        /// <param name="code">The code of the item.</param>
        /// <returns>The attribute containing the value.</returns>
        public IAttribute GetValueByCode(string code)
        {
            IAttribute val = null;
            if (!string.IsNullOrEmpty(code))
            {
                // Lookup ignores case when there is no exact match; an unknown code gives null.
                val = this.GetItem(code)?.GetValue();
            }
            return val;
        }

        /// <summary>
        /// Gets a displayed value from the code.
        /// </summary>
        /// <param name="code">The code of the item.</param>
        /// <returns>The displayed value.</returns>
        public string GetDisplayedValue(string code)
        {
            string displayedValue = null;
            EnumItem item = this.GetItem(code);
            if (item != null)
            {
                displayedValue = item.GetLabel();
            }
            // Null when the code is unknown, null or empty.
            return displayedValue;
        }

        /// <summary>
        /// Gets the list of displayed values.
        /// </summary>
        /// <returns>The displayed values list.</returns>
        public IEnumerable<string> GetDisplayedValues()
        {
            IList<string> labels = new List<string>();

            foreach (EnumItem current in this.items.Values)
            {
                labels.Add(current.GetLabel());
            }

            // A new list each call, in item order; changing it has no effect on the type.
            return labels;
        }

        /// <summary>
        /// Gets the item code from a displayed item.
        /// </summary>
        /// <param name="displayedValue">The displayed value.</param>
        /// <returns>The code.</returns>
        public string GetCodeFromDisplayedValue(string displayedValue)
        {
            string itemCode = null;
            foreach (KeyValuePair<string, EnumItem> current in this.items)
            {
                // Exact, case-sensitive match; if labels repeat, the first item in list order
                // wins.
                if (current.Value.GetLabel() == displayedValue)
                {
                    itemCode = current.Key;
                    break;
                }
            }

            return itemCode;
        }

        /// <summary>
        /// Gets the corresponding enum code from a possible enum value depending on concrete data type.
        /// </summary>
        /// <param name="possibleValue">The possible value.</param>
        /// <returns>The corresponding enum code, null if not found.</returns>
        public override string GetCodeFromPossibleValue(object possibleValue)
        {
            string itemCode = null;
            // Only a boxed value of exactly BaseType matches; other numeric types give null.
            if (possibleValue is BaseType)
            {
                // Compared through the value's invariant text, as the string overload does.
                itemCode = this.GetCodeFromPossibleValue(Convert.ToString(possibleValue, System.Globalization.CultureInfo.InvariantCulture));
            }

            return itemCode;
        }

        /// <summary>
        /// Gets the corresponding enum code from a possible enum value depending on concrete data type.
        /// </summary>
        /// <param name="possibleValue">The possible value.</param>
        /// <returns>The corresponding enum code, null if not found.</returns>
        public string GetCodeFromPossibleValue(string possibleValue)
        {
            string itemCode = null;
            foreach (KeyValuePair<string, EnumItem> current in this.items)
            {
                // Compares the values' text forms, so the caller must use the same format as
                // AsString.
                if (current.Value.GetValue().AsString() == possibleValue)
                {
                    itemCode = current.Key;
                    break;
                }
            }

            return itemCode;
        }

        /// <summary>
        /// Gets the corresponding enum code from a possible enum hexadecimal value depending on concrete data type.
        /// </summary>
        /// <param name="possibleHexValue">The possible hexadecimal string value.</param>
        /// <returns>The corresponding enum code, null if not found.</returns>
        public string GetCodeFromPossibleHexValue(string possibleHexValue)
        {
            string itemCode = null;
            foreach (KeyValuePair<string, EnumItem> current in this.items)
            {
                // The caller's hex text must match AsHexString exactly, including case and
                // padding.
                if (current.Value.GetValue().AsHexString() == possibleHexValue)
                {
                    itemCode = current.Key;
                    break;
                }
            }

            return itemCode;
        }
        #endregion Retrieving item

        #region Attribute's manipulation
        /// <summary>
        /// Instantiates an attribute from this data type.
        /// </summary>
        /// <param name="attributeId">The attribute id.</param>
        /// <param name="asConstant">Specifies if this attribute is considered as constant, even by parameter manager operations.</param>
        /// <param name="initialValue">The initial value.</param>
        /// <returns>The instantiated attribute.</returns>
        public override Attribute InstantiateAttribute(string attributeId, bool asConstant, string initialValue)
        {
            Attribute temp = null;
            // Returns null rather than throwing when the initial value is not a known code.
            if (this.GetItem(initialValue) != null)
            {
                temp = this.InstantiateSpecificEnum(attributeId, asConstant, initialValue);
            }
            return temp;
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
            // Empty or null never parses; codes match ignoring case.
            return this.GetItem(value) != null;
        }

        /// <summary>
        /// Gets a value of this data type from a string value.
        /// </summary>
        /// <param name="valueToParse">The string value to parse.</param>
        /// <returns>The parsed value.</returns>
        public override object ParseStringValue(string valueToParse)
        {
            // The code text is kept as is, not mapped to its numeric value.
            return valueToParse;
        }
        #endregion Value's manipulation

        #region Attribute access
        /// <summary>
        /// Initializes the data type with XmlElement.
        /// </summary>
        /// <param name="dataTypeElement">The data type XmlElement.</param>
        public override void Initialize(XmlElement dataTypeElement)
        {
            string innerDefaultValue = dataTypeElement.GetAttribute("defaultValue");
            // Range is built as "+{" plus codes joined by "§" plus "}", e.g. items A and B give
            // "+{A§B}".
            string myRange = "+{";

            bool isFirst = true;
            foreach (XmlNode current in dataTypeElement.SelectNodes("*"))
            {
                // Id
                string id = current.Attributes["id"].Value;

                // Value
                string value = current.Attributes["value"].Value;

                Attribute cause = null;

                // Optionnal argument.
                if (current.Attributes["cause"] != null)
                {
                    string causeValue = current.Attributes["cause"].Value;
                    // The cause is free text, kept under the key AddItem stores it by.
                    cause = StringTypeFactory._StringType.InstantiateAttribute(id + "_Cause", false, causeValue);
                }

                Attribute remedy = null;
                if (current.Attributes["remedy"] != null)
                {
                    string remedyValue = current.Attributes["remedy"].Value;
                    remedy = StringTypeFactory._StringType.InstantiateAttribute(id + "_Remedy", false, remedyValue);
                }

                string label = null;

                // Optionnal argument.
                XmlAttribute attribute = current.Attributes["label"];
                if (attribute != null)
                {
                    label = attribute.Value;
                }

                Attribute newValue = this.internalType.InstantiateAttribute(id, false, value);
                if (string.IsNullOrEmpty(label))
                {
                    // With no label, or an empty one, the code itself is shown.
                    this.AddItem(id, newValue, id, cause, remedy);
                }
                else
                {
                    this.AddItem(id, newValue, label, cause, remedy);
                }
                if (!isFirst)
                {
                    myRange += "§";
                }
                else
                {
                    isFirst = false;
                }

                myRange += id;
            }

            myRange += "}";
            this.range = myRange;

            if (string.IsNullOrEmpty(innerDefaultValue))
            {
                // Without a defaultValue the first item's id is the default; no children means
                // this throws.
                innerDefaultValue = dataTypeElement.SelectSingleNode("*").Attributes["id"].Value;
            }
            this.SetDefaultValue(innerDefaultValue);

            // Set last, so it stays false if any step above throws.
            this.isInitialized = true;
        }

        /// <summary>
        /// Gets the inner attribute associated to specified id.
        /// </summary>
        /// <param name="attributeId">The attribute id to find.</param>
        /// <returns>The attribute associated to specified id.</returns>
        public override IAttribute GetInnerAttribute(string attributeId)
        {
            IAttribute attribute = null;
            // Null for an unknown id; keys are exact and case-sensitive here.
            this.internalAttributes.TryGetValue(attributeId, out attribute);
            return attribute;
        }

        /// <summary>
        /// Gets an item with its code.
        /// </summary>
        /// <param name="code">The code of the item.</param>
        /// <returns>The item.</returns>
        private EnumItem GetItem(string code)
        {
            EnumItem item = null;
            if (!string.IsNullOrEmpty(code))
            {
                // An exact match is tried first; the case-insensitive scan runs only when it
                // fails.
                if (this.items.ContainsKey(code))
                {
                    item = this.items[code];
                }
                else
                {
                    foreach (string itemKey in this.items.Keys)
                    {
                        // When codes differ only by case, the first one in list order is returned.
                        if (itemKey.Equals(code, StringComparison.InvariantCultureIgnoreCase))
                        {
                            item = this.items[itemKey];
                            break;
                        }
                    }
                }
            }
            return item;
        }
        #endregion
    }
}
