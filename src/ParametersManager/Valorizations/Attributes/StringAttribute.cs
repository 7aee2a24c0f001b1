namespace ParametersManager.Valorizations.Attributes
{
    using System.Text.RegularExpressions;
    using ParametersManager.Descriptors.DataTypes;
    using ParametersManager.Valorizations.Attributes.Ranges;

    /// <summary>
    /// Free text. Its range sets hold patterns: "+{.*}" allows any text, "-{}" forbids none.
    /// </summary>
    public class StringAttribute : Attribute
    {
        public StringAttribute(IDataType myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }

        public string Value => this.AsString();

        protected override object EmptyValue => string.Empty;

        protected override string Format(object storedValue)
        {
            return storedValue as string ?? string.Empty;
        }

        /// <summary>Allowed when a pattern of an allowed set matches the whole text and no forbidden one does.</summary>
        protected override bool IsValueInRange(object storedValue)
        {
            if (this.Range == null || !this.Range.CheckRangeEnabled)
            {
                return true;
            }
            string text = storedValue as string ?? string.Empty;
            foreach (IValueRange forbidden in this.Range.ForbiddenValues)
            {
                if (Matches(forbidden, text))
                {
                    return false;
                }
            }
            foreach (IValueRange allowed in this.Range.AllowedValues)
            {
                if (Matches(allowed, text))
                {
                    return true;
                }
            }
            return false;
        }

        private static bool Matches(IValueRange range, string text)
        {
            if (range.IsInRange(text))
            {
                return true;
            }
            if (range is ISetRange set)
            {
                foreach (object pattern in set.Values)
                {
                    try
                    {
                        if (pattern is string p && Regex.IsMatch(text, "^(?:" + p + ")$"))
                        {
                            return true;
                        }
                    }
                    catch (System.ArgumentException)
                    {
                        // Not a pattern: only the exact text matched it.
                    }
                }
            }
            return false;
        }
    }
}
