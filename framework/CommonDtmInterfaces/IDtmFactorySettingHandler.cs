namespace CommonDtmInterfaces
{
    /// <summary>
    /// Resets the configuration to the factory settings.
    /// </summary>
    public interface IDtmFactorySettingHandler : IHandler
    {
        void ExecuteAdvancedEthernetFCS();

        void ExecuteOemFactorySettings();

        void ResetToFactorySettings();

        void UpdateDeviceNameToEnvModel();
    }
}
