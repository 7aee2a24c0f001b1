namespace ParametersManager.Valorizations.Attributes.Ranges
{
    /// <summary>
    /// An interval with both bounds included.
    /// </summary>
    public interface INumericRange
    {
        object MinValue { get; }

        object MaxValue { get; }
    }
}
