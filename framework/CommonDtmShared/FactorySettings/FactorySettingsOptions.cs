namespace CommonDtmShared.FactorySettings
{
    /// <summary>The factory settings a drive is customised with.</summary>
    public class FactorySettingsOptions
    {
        /// <summary>
        /// The factory settings mode, valued as the drive's CGTY parameter holds it: 0 for the
        /// maker's own factory settings (no customisation), 10 for an OEM's.
        /// </summary>
        public enum FactorySettingsMode
        {
            FACTORY_SETTINGS_OFF = 0,
            FACTORY_MODE_OFF = FACTORY_SETTINGS_OFF,
            OEM = 10,
            GenerateOemMode = OEM
        }
    }
}
