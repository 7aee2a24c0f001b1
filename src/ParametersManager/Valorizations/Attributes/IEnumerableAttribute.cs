namespace ParametersManager.Valorizations.Attributes
{
    using System.Collections.Generic;

    /// <summary>
    /// An attribute whose values are codes of a named list, each shown by its label.
    /// </summary>
    public interface IEnumerableAttribute
    {
        IEnumerable<string> GetPossibleDisplayedValues();

        string GetDisplayedValueFromCode(string code);

        string GetCodeFromValue(string value);

        string GetCodeValueFromDisplayedValue(string displayedValue);

        string GetRawValueByCode(string code);
    }
}
