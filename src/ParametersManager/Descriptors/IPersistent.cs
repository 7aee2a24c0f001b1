namespace ParametersManager.Descriptors
{
    /// <summary>
    /// An element whose content is saved with the model data.
    /// </summary>
    public interface IPersistent
    {
        bool IsPersistent { get; }
    }
}
