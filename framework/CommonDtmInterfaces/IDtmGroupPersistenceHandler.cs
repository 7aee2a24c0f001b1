namespace CommonDtmInterfaces
{
    /// <summary>
    /// Marks the parameters of the persisted groups so that they are saved with the project.
    /// </summary>
    public interface IDtmGroupPersistenceHandler : IHandler
    {
    }
}
