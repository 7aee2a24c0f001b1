namespace GUILibraryInterfaces.DataObjects.Common
{
    /// <summary>
    /// A parameter whose value differs from its saved value: its code, label, current value and
    /// saved value, as the parameters services list them for the screens.
    /// </summary>
    public class ModifiedParametersInfo
    {
        public string Code { get; set; }

        public string LongLabel { get; set; }

        public string CurrentValue { get; set; }

        public string PersistedValue { get; set; }
    }
}
