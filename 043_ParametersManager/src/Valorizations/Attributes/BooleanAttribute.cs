namespace ParametersManager.Valorizations.Attributes
{
    using ParametersManager.Descriptors.DataTypes;

    /// <summary>
    /// True or false, written "true" and "false".
    /// </summary>
    public class BooleanAttribute : Attribute
    {
        public BooleanAttribute(IDataType myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }

        public bool Value => this.AsBoolean();

        protected override object EmptyValue => false;

        protected override string Format(object storedValue)
        {
            return storedValue is bool flag && flag ? "true" : "false";
        }
    }
}
