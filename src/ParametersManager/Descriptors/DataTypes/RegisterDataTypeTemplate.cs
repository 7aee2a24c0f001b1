namespace ParametersManager.Descriptors.DataTypes
{
    using System;
    using ParametersManager.Valorizations.Attributes;
    using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

    /// <summary>
    /// Register of the width of T; text is read as the numeric type of that width reads it.
    /// </summary>
    public class RegisterDataTypeTemplate<T> : GenericRegisterType where T : struct, IComparable, IConvertible
    {
        private readonly NumericType<T> valueType;

        public RegisterDataTypeTemplate(string myId, NumericType<T> myValueType)
            : base(myId, "0", myValueType.GetRange())
        {
            this.valueType = myValueType;
        }

        public override DataType ValueType => this.valueType;

        public override bool CanParse(string value)
        {
            return this.valueType.CanParse(value);
        }

        public override object ParseStringValue(string valueToParse)
        {
            return this.valueType.ParseStringValue(valueToParse);
        }

        public override Attribute InstantiateAttribute(string attributeId, bool asConstant, string initialValue)
        {
            if (typeof(T) == typeof(ushort))
            {
                return new RegisterUInt16Attribute(this, attributeId, asConstant, initialValue);
            }
            if (typeof(T) == typeof(uint))
            {
                return new RegisterUInt32Attribute(this, attributeId, asConstant, initialValue);
            }
            return new RegisterAttribute<T>(this, attributeId, asConstant, initialValue);
        }
    }
}
