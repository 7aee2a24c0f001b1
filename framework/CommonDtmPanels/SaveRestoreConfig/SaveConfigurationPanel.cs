namespace CommonDtmPanels.SaveRestoreConfig
{
    /// <summary>The save configuration dialog ("SaveConfigurationScreen"): saves the drive's configuration as the customer configuration chosen.</summary>
    public class SaveConfigurationPanel : ConfigurationSlotsPanel
    {
        public SaveConfigurationPanel()
        {
            Title = "Save configuration";
        }

        protected override string ActionId => "SaveConfiguration";
    }
}
