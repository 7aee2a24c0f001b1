namespace ScopeGUI.Architecture.ScopeModel
{
    /// <summary>Which scope panels the user shows, and the settings panel's width, saved with a configuration.</summary>
    public class UserPreference
    {
        public bool CaptureVisible { get; set; }

        public bool TriggerVisible { get; set; }

        public bool ChannelVisible { get; set; }

        public bool SettingsVisible { get; set; }

        public int SettingPanelWidth { get; set; }
    }
}
