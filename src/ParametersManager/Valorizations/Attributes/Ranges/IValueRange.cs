namespace ParametersManager.Valorizations.Attributes.Ranges
{
    /// <summary>
    /// A set or interval of values.
    /// </summary>
    public interface IValueRange
    {
        bool IsInRange(object valueToCheck);
    }
}
