namespace CommonDtmInterfaces
{
    /// <summary>
    /// Copies the RAM configuration to a saved one and restores it.
    /// </summary>
    public interface IDtmSaveAndRestoreConfigurationHandler : IHandler
    {
        void CopyConfiguration(string targetConfName);

        void RestoreConfiguration(string sourceConfName);
    }
}
