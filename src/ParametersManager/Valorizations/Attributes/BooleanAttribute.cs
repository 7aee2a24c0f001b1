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

        /// <summary>Setting it stores the value as it is, with no notification.</summary>
        public bool Value
        {
            get => this.AsBoolean();
            set => this.StoreSilently(value);
        }

        /// <summary>Path of the parameter this attribute reports on when it stands outside any parameter; null otherwise.</summary>
        public string LinkedParameterPath { get; set; }

        protected override object EmptyValue => false;

        protected override string Format(object storedValue)
        {
            return storedValue is bool booleanValue && booleanValue ? "true" : "false";
        }
    }
}
