namespace ParametersManager.Valorizations.Attributes
{
    using System;
    using System.Globalization;
    using System.Linq;
    using System.Text;
    using ParametersManager.Descriptors.DataTypes;
    using ParametersManager.Valorizations.Attributes.Ranges;

    /// <summary>
    /// Base of all attributes. The working value is changed by ChangeFrom*; a change made with
    /// persist = false leaves the attribute Modified until ApplyChanges copies it to the persisted
    /// value or CancelChanges restores the persisted value. Values outside the range are refused.
    /// A constant attribute refuses every change.
    /// </summary>
    public abstract class Attribute : Element, IExtendedAttribute
    {
        private readonly IDataType dataType;
        private readonly bool constant;
        private Range range;
        private object value;
        private object persistedValue;

        public event IAttributeValueChangedHandler ValueChanged;

        /// <summary>
        /// Tells the parameters manager what moved: true when the value itself changed, false
        /// when only the modified state did.
        /// </summary>
        internal event Action<object, Attribute, bool> StateChanged;

        protected Attribute(IDataType myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myId)
        {
            this.dataType = myDataType;
            this.constant = asConstant;
            this.RangeCheckRequired = true;

            string initialValue = myInitialValue ?? (myDataType as DataType)?.GetDefaultValue();
            object converted;
            if (initialValue == null || !this.TryConvert(initialValue, out converted))
            {
                converted = this.EmptyValue;
            }
            this.value = converted;
            this.persistedValue = converted;

            string typeRange = myDataType?.GetRange();
            if (!string.IsNullOrEmpty(typeRange))
            {
                this.UpdateRange(typeRange);
            }
        }

        /// <summary>"PPT" for a property of another attribute, "ATB" otherwise.</summary>
        public override string Kind => this.IsProperty ? AttributsConstants.PropertyKind : AttributsConstants.AttributeKind;

        internal bool IsProperty { get; set; }

        public IDataType DataType => this.dataType;

        public IRange Range => this.range;

        public bool RangeCheckRequired { get; set; }

        public bool IsConstant => this.constant;

        public bool Modified
        {
            get
            {
                lock (this)
                {
                    return !object.Equals(this.value, this.persistedValue);
                }
            }
        }

        /// <summary>The value an attribute holds when its initial text can't be read.</summary>
        protected virtual object EmptyValue => null;

        protected object StoredValue
        {
            get
            {
                lock (this)
                {
                    return this.value;
                }
            }
        }

        protected object StoredPersistedValue
        {
            get
            {
                lock (this)
                {
                    return this.persistedValue;
                }
            }
        }

        #region Conversions
        /// <summary>
        /// Turns an incoming value into the stored form; text goes through the data type's parser,
        /// other values through their invariant text.
        /// </summary>
        protected virtual bool TryConvert(object newValue, out object converted)
        {
            converted = null;
            if (newValue == null || this.dataType == null)
            {
                return false;
            }
            string valueText = newValue as string ?? Convert.ToString(newValue, CultureInfo.InvariantCulture);
            if (!this.dataType.CanParse(valueText))
            {
                return false;
            }
            converted = this.dataType.ParseStringValue(valueText);
            return converted != null;
        }

        /// <summary>Text of a stored value, as AsString gives it.</summary>
        protected virtual string Format(object storedValue)
        {
            return Convert.ToString(storedValue, CultureInfo.InvariantCulture);
        }

        /// <summary>Text of a stored value as it is shown to the user.</summary>
        protected virtual string Display(object storedValue)
        {
            return this.Format(storedValue);
        }

        /// <summary>Stored text for a value the user typed, null when it can't be read.</summary>
        protected virtual object FromDisplayed(string displayedValue)
        {
            return displayedValue;
        }

        protected virtual bool IsValueInRange(object storedValue)
        {
            return this.range == null || this.range.IsInRange(storedValue);
        }
        #endregion

        #region Reading
        public virtual object AsObject()
        {
            return this.StoredValue;
        }

        public string AsString()
        {
            return this.Format(this.StoredValue);
        }

        public string AsDisplayedValue()
        {
            return this.Display(this.StoredValue);
        }

        public object PersistedValueAsObject()
        {
            return this.StoredPersistedValue;
        }

        public string PersistedValueAsString()
        {
            return this.Format(this.StoredPersistedValue);
        }

        public string PersistedValueAsDisplayedValue()
        {
            return this.Display(this.StoredPersistedValue);
        }

        public string PersistedValueAsHexString()
        {
            object persisted = this.StoredPersistedValue;
            bool integral = persisted is byte || persisted is sbyte || persisted is short || persisted is ushort
                || persisted is int || persisted is uint || persisted is long || persisted is ulong;
            return integral ? ((IFormattable)persisted).ToString("X", CultureInfo.InvariantCulture) : this.PersistedValueAsString();
        }

        public bool AsBoolean()
        {
            object current = this.AsObject();
            if (current is bool booleanValue)
            {
                return booleanValue;
            }
            string valueText = this.AsString();
            if (bool.TryParse(valueText, out booleanValue))
            {
                return booleanValue;
            }
            decimal number;
            return decimal.TryParse(valueText, NumberStyles.Any, CultureInfo.InvariantCulture, out number) && number != 0;
        }

        /// <summary>Bytes of the value in the machine's order; text gives its UTF-8 bytes.</summary>
        public virtual byte[] AsBytes()
        {
            switch (this.AsObject())
            {
                case bool b: return BitConverter.GetBytes(b);
                case byte b: return new[] { b };
                case short s: return BitConverter.GetBytes(s);
                case ushort s: return BitConverter.GetBytes(s);
                case int i: return BitConverter.GetBytes(i);
                case uint i: return BitConverter.GetBytes(i);
                case long l: return BitConverter.GetBytes(l);
                case ulong l: return BitConverter.GetBytes(l);
                case float f: return BitConverter.GetBytes(f);
                case double d: return BitConverter.GetBytes(d);
                case null: return new byte[0];
                case var other: return Encoding.UTF8.GetBytes(Convert.ToString(other, CultureInfo.InvariantCulture));
            }
        }

        /// <summary>Hexadecimal text of the value, most significant byte first for numbers.</summary>
        /// <summary>An integral value as hex without leading zeros ("0" for zero), as its callers compare it; other values as the hex of their bytes.</summary>
        public string AsHexString()
        {
            object current = this.AsObject();
            if (current is byte || current is sbyte || current is short || current is ushort
                || current is int || current is uint || current is long || current is ulong)
            {
                return ((IFormattable)current).ToString("X", CultureInfo.InvariantCulture);
            }
            byte[] bytes = this.AsBytes();
            if (BitConverter.IsLittleEndian && !(this.AsObject() is string))
            {
                bytes = Enumerable.Reverse(bytes).ToArray();
            }
            return string.Concat(bytes.Select(b => b.ToString("X2", CultureInfo.InvariantCulture)));
        }

        internal void AddProperty(Attribute property)
        {
            this.AddChild(property);
        }

        public IAttribute GetProperty(string propertyId)
        {
            return this.GetChild(AttributsConstants.PropertyKind + KindSeparator + propertyId) as IAttribute;
        }
        #endregion

        #region Changing
        public bool ChangeFrom(object sender, object newValue)
        {
            return this.ChangeFrom(sender, newValue, false);
        }

        public virtual bool ChangeFrom(object sender, object newValue, bool persist)
        {
            object converted;
            if (this.constant || !this.TryConvert(newValue, out converted))
            {
                return false;
            }
            if (this.RangeCheckRequired && !this.IsValueInRange(converted))
            {
                return false;
            }
            return this.Store(sender, converted, persist);
        }

        public bool ChangeFromString(object sender, string newValue)
        {
            return this.ChangeFrom(sender, newValue, false);
        }

        public bool ChangeFromString(object sender, string newValue, bool persist)
        {
            return this.ChangeFrom(sender, newValue, persist);
        }

        public bool ChangeFromDisplayedString(object sender, string displayedValue)
        {
            return this.ChangeFromDisplayedString(sender, displayedValue, false);
        }

        public bool ChangeFromDisplayedString(object sender, string displayedValue, bool persist)
        {
            object stored = this.FromDisplayed(displayedValue);
            return stored != null && this.ChangeFrom(sender, stored, persist);
        }

        /// <summary>Stores an already checked value and raises nothing.</summary>
        protected void StoreSilently(object converted)
        {
            lock (this)
            {
                this.value = converted;
            }
        }

        /// <summary>Stores an already checked value and raises ValueChanged when anything moved.</summary>
        protected bool Store(object sender, object converted, bool persist)
        {
            bool valueChanged;
            bool modifiedChanged;
            lock (this)
            {
                bool wasModified = !object.Equals(this.value, this.persistedValue);
                valueChanged = !object.Equals(this.value, converted) || (persist && !object.Equals(this.persistedValue, converted));
                this.value = converted;
                if (persist)
                {
                    this.persistedValue = converted;
                }
                modifiedChanged = wasModified != !object.Equals(this.value, this.persistedValue);
            }
            this.Notify(sender, valueChanged, modifiedChanged);
            return true;
        }

        private void Notify(object sender, bool valueChanged, bool modifiedChanged)
        {
            if (valueChanged || modifiedChanged)
            {
                this.OnValueChanged(sender);
            }
            if (valueChanged)
            {
                this.StateChanged?.Invoke(sender, this, true);
            }
            if (modifiedChanged)
            {
                this.StateChanged?.Invoke(sender, this, false);
            }
        }

        public bool ApplyChanges()
        {
            bool wasModified;
            lock (this)
            {
                wasModified = !object.Equals(this.value, this.persistedValue);
                this.persistedValue = this.value;
            }
            this.Notify(this, false, wasModified);
            return true;
        }

        public bool CancelChanges()
        {
            bool wasModified;
            lock (this)
            {
                wasModified = !object.Equals(this.value, this.persistedValue);
                this.value = this.persistedValue;
            }
            this.Notify(this, wasModified, wasModified);
            return true;
        }

        public void UpdateRange(string newRange)
        {
            Range newOne = this.range ?? new Range();
            newOne.UpdateRange(this.dataType, newRange);
            this.range = newOne;
        }

        protected void OnValueChanged(object sender)
        {
            this.ValueChanged?.Invoke(sender, this);
        }

        /// <summary>Tells the listeners of the value, whether or not it changed.</summary>
        internal void ForceValueChanged(object sender)
        {
            this.OnValueChanged(sender);
        }
        #endregion
    }
}
