namespace ParametersManager.Valorizations.Attributes.Enum
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using ParametersManager.Descriptors.DataTypes.Enums;

    /// <summary>
    /// Named-list attribute whose item values are of type T. It accepts a code, or a value of
    /// one of its items; AsObject gives the item value, AsDisplayedValue its label.
    /// </summary>
    public class EnumAttribute<T> : AbstractEnumAttribute where T : struct
    {
        private readonly EnumType<T> enumType;

        public EnumAttribute(EnumType<T> myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
            this.enumType = myDataType;
        }

        private EnumType<T> EnumType => this.enumType ?? (EnumType<T>)this.DataType;

        protected override bool TryConvert(object newValue, out object converted)
        {
            converted = null;
            string text = newValue as string;
            if (text != null && this.EnumType.CanParse(text))
            {
                converted = text;
            }
            else if (newValue != null)
            {
                converted = this.EnumType.GetCodeFromPossibleValue(newValue is T ? newValue : ConvertToItemType(newValue));
            }
            return converted != null;
        }

        private static object ConvertToItemType(object value)
        {
            try
            {
                return Convert.ChangeType(value, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is InvalidCastException)
            {
                return null;
            }
        }

        public override object AsObject()
        {
            return this.EnumType.GetValueByCode(this.StoredValue as string)?.AsObject();
        }

        protected override string Display(object storedValue)
        {
            string code = storedValue as string;
            return this.EnumType.GetDisplayedValue(code) ?? code;
        }

        protected override object FromDisplayed(string displayedValue)
        {
            return this.EnumType.GetCodeFromDisplayedValue(displayedValue) ?? displayedValue;
        }

        public override IEnumerable<string> GetPossibleDisplayedValues()
        {
            return this.EnumType.GetDisplayedValues();
        }

        public override string GetDisplayedValueFromCode(string code)
        {
            return this.EnumType.GetDisplayedValue(code);
        }

        public override string GetCodeFromValue(string value)
        {
            return this.EnumType.GetCodeFromPossibleValue(value);
        }

        public override string GetCodeValueFromDisplayedValue(string displayedValue)
        {
            return this.EnumType.GetCodeFromDisplayedValue(displayedValue);
        }

        public override string GetRawValueByCode(string code)
        {
            return this.EnumType.GetValueByCode(code)?.AsString();
        }
    }
}
