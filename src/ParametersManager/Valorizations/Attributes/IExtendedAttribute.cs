namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// An attribute of a parameter as handed out by IParameter.GetAttributes: it also tells
    /// whether its range is checked on change.
    /// </summary>
    public interface IExtendedAttribute : IAttribute
    {
        bool RangeCheckRequired { get; set; }
    }
}
