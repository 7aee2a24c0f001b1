namespace ParametersManager.Valorizations.Attributes
{
    using System;
    using System.Globalization;
    using ParametersManager.Descriptors.DataTypes;

    /// <summary>
    /// Integer attribute of one width; it can be stepped up or down within its range.
    /// </summary>
    public abstract class NumericAttribute<T> : Attribute, IIncrementable where T : struct, IComparable, IConvertible
    {
        protected NumericAttribute(IDataType myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }

        public T Value => this.StoredValue is T typed ? typed : default(T);

        protected override object EmptyValue => default(T);

        protected override bool TryConvert(object newValue, out object converted)
        {
            if (newValue is T)
            {
                converted = newValue;
                return true;
            }
            if (newValue is IConvertible && !(newValue is string) && !(newValue is bool))
            {
                try
                {
                    converted = (T)Convert.ChangeType(newValue, typeof(T), CultureInfo.InvariantCulture);
                    return true;
                }
                catch (OverflowException)
                {
                    converted = null;
                    return false;
                }
            }
            return base.TryConvert(newValue, out converted);
        }

        public bool Increment(object sender, object step)
        {
            return this.Step(sender, step, 1);
        }

        public bool Decrement(object sender, object step)
        {
            return this.Step(sender, step, -1);
        }

        private bool Step(object sender, object step, int sign)
        {
            decimal next = Convert.ToDecimal(this.Value, CultureInfo.InvariantCulture) + sign * Convert.ToDecimal(step, CultureInfo.InvariantCulture);
            object converted;
            try
            {
                converted = (T)Convert.ChangeType(next, typeof(T), CultureInfo.InvariantCulture);
            }
            catch (OverflowException)
            {
                return false;
            }
            return this.ChangeFrom(sender, converted);
        }
    }
}
