namespace ParametersManager.Descriptors.DataTypes
{
    using System;
    using System.Globalization;

    /// <summary>
    /// Integer type of one width; text is read with the invariant culture, or as hexadecimal
    /// when it starts with "0x".
    /// </summary>
    public abstract class NumericType<T> : DataType where T : struct, IComparable, IConvertible
    {
        protected NumericType(string myId, string myDefaultValue, string myRange)
            : base(myId, myDefaultValue, myRange)
        {
        }

        public override bool CanParse(string value)
        {
            return this.TryParse(value, out T _);
        }

        public override object ParseStringValue(string valueToParse)
        {
            T parsed;
            return this.TryParse(valueToParse, out parsed) ? parsed : null;
        }

        public bool TryParse(string text, out T parsed)
        {
            parsed = default(T);
            if (string.IsNullOrWhiteSpace(text))
            {
                return false;
            }
            text = text.Trim();
            try
            {
                if (text.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
                {
                    ulong raw = Convert.ToUInt64(text.Substring(2), 16);
                    parsed = (T)Convert.ChangeType(raw, typeof(T), CultureInfo.InvariantCulture);
                }
                else
                {
                    decimal number = decimal.Parse(text, NumberStyles.Number, CultureInfo.InvariantCulture);
                    if (decimal.Truncate(number) != number)
                    {
                        return false;
                    }
                    parsed = (T)Convert.ChangeType(number, typeof(T), CultureInfo.InvariantCulture);
                }
                return true;
            }
            catch (Exception ex) when (ex is FormatException || ex is OverflowException || ex is ArgumentException)
            {
                return false;
            }
        }
    }
}
