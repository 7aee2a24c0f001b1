namespace ParametersManager.Valorizations.Attributes
{
    using System;
    using System.Globalization;
    using ParametersManager.Descriptors.DataTypes;

    /// <summary>
    /// Register attribute of the width of T.
    /// </summary>
    public class RegisterAttribute<T> : RegisterBaseAttribute where T : struct, IComparable, IConvertible
    {
        public RegisterAttribute(IDataType myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }

        protected override object EmptyValue => default(T);

        protected override bool TryConvert(object newValue, out object converted)
        {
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
    }
}
