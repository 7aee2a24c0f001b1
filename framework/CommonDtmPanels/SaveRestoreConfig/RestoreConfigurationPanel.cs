namespace CommonDtmPanels.SaveRestoreConfig
{
    /// <summary>The restore configuration dialog ("RestoreConfigurationScreen"): restores the customer configuration chosen into the drive's configuration.</summary>
    public class RestoreConfigurationPanel : ConfigurationSlotsPanel
    {
        public RestoreConfigurationPanel()
        {
            Title = "Restore configuration";
        }

        protected override string ActionId => "RestoreConfiguration";
    }
}
