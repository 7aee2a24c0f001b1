namespace ParametersManager.Valorizations.Attributes.Enum
{
    using System.Collections.Generic;
    using ParametersManager.Descriptors.DataTypes;

    /// <summary>
    /// Base of the named-list attributes: the stored value is an item code, shown by its label.
    /// </summary>
    public abstract class AbstractEnumAttribute : Attribute, IEnumAttribute
    {
        protected AbstractEnumAttribute(IDataType myDataType, string myId, bool asConstant, string myInitialValue)
            : base(myDataType, myId, asConstant, myInitialValue)
        {
        }

        public abstract IEnumerable<string> GetPossibleDisplayedValues();

        public abstract string GetDisplayedValueFromCode(string code);

        public abstract string GetCodeFromValue(string value);

        public abstract string GetCodeValueFromDisplayedValue(string displayedValue);

        public abstract string GetRawValueByCode(string code);
    }
}
