namespace ParametersManager.Valorizations.Attributes
{
    /// <summary>
    /// A numeric attribute that can be stepped up or down within its range.
    /// </summary>
    public interface IIncrementable
    {
        bool Increment(object sender, object step);

        bool Decrement(object sender, object step);
    }
}
