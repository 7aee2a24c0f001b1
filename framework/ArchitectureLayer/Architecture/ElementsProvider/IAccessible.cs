namespace ArchitectureLayer.Architecture.ElementsProvider
{
    /// <summary>
    /// Marks an object that the elements provider hands out by id to the other elements.
    /// </summary>
    public interface IAccessible
    {
    }
}
