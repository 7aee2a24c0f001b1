namespace GUILibraryInterfaces.Common.CommonSharedLibrary
{
    /// <summary>
    /// A page of a wizard: the panel it shows, its name, the images of its states (active,
    /// configured, not configured), the assembly and type of the panel, the path of its data in
    /// the commissioning data model, and whether it needs the device online.
    /// </summary>
    public class PanelHeader
    {
        public string PanelId { get; set; }

        public string PanelName { get; set; }

        public string ActiveImagePath { get; set; }

        public string ConfiguredImagePath { get; set; }

        public string NonConfiguredImagePath { get; set; }

        public string AssemblyPath { get; set; }

        public string Type { get; set; }

        public string ModelObjectPath { get; set; }

        public bool IsOnlineScreen { get; set; }
    }
}
