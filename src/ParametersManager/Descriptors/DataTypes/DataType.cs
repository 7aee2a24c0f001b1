namespace ParametersManager.Descriptors.DataTypes
{
    using System;
    using System.Globalization;
    using System.Xml;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Ranges;
    using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

    /// <summary>
    /// Base of the data types. A type read from a model file keeps the "defaultValue" and "range"
    /// of its XML element.
    /// </summary>
    public abstract class DataType : IDataType
    {
        private string defaultValue;
        private string range;
        private Range defaultRange;

        protected DataType(string myId)
        {
            this.Id = myId;
        }

        protected DataType(string myId, string myDefaultValue, string myRange)
            : this(myId)
        {
            this.defaultValue = myDefaultValue;
            this.range = myRange;
        }

        public string Id { get; }

        public virtual string GetRange()
        {
            return this.range;
        }

        public string GetDefaultValue()
        {
            return this.defaultValue;
        }

        protected void SetDefaultValue(string myDefaultValue)
        {
            this.defaultValue = myDefaultValue;
        }

        /// <summary>Built on first use from GetRange; null when the type has no range.</summary>
        public virtual Range GetDefaultRange()
        {
            lock (this)
            {
                if (this.defaultRange == null && !string.IsNullOrEmpty(this.GetRange()))
                {
                    this.defaultRange = new Range(this);
                }
                return this.defaultRange;
            }
        }

        /// <summary>Reads "defaultValue" and "range" from the data type's XML element.</summary>
        public virtual void Initialize(XmlElement dataTypeElement)
        {
            if (dataTypeElement.HasAttribute("defaultValue"))
            {
                this.defaultValue = dataTypeElement.GetAttribute("defaultValue");
            }
            if (dataTypeElement.HasAttribute("range"))
            {
                this.range = dataTypeElement.GetAttribute("range");
            }
        }

        public abstract bool CanParse(string value);

        public abstract object ParseStringValue(string valueToParse);

        public abstract Attribute InstantiateAttribute(string attributeId, bool asConstant, string initialValue);

        /// <summary>Builds the interval [min, max] for the numeric type of the bounds.</summary>
        public virtual NumericRange CreateValueRange(object minValue, object maxValue)
        {
            switch (minValue)
            {
                case short _: return new Int16Range((IComparable)minValue, Convert.ToInt16(maxValue, CultureInfo.InvariantCulture));
                case ushort _: return new UInt16Range((IComparable)minValue, Convert.ToUInt16(maxValue, CultureInfo.InvariantCulture));
                case int _: return new Int32Range((IComparable)minValue, Convert.ToInt32(maxValue, CultureInfo.InvariantCulture));
                case uint _: return new UInt32Range((IComparable)minValue, Convert.ToUInt32(maxValue, CultureInfo.InvariantCulture));
                default: throw new NotSupportedException("No interval range for values of type " + this.Id);
            }
        }

        public override string ToString()
        {
            return this.Id;
        }
    }
}
