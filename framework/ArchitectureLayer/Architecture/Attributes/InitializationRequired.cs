namespace ArchitectureLayer.Architecture.Attributes
{
    /// <summary>
    /// Whether a brick cannot be initialized without its consumed port: a Required port that
    /// nothing provides stops the loading of the modules.
    /// </summary>
    public enum InitializationRequired
    {
        No,
        Required,
    }
}
