namespace FortisDtmKernelPresenters.Properties
{
    /// <summary>The presenters' texts, read from Resources.resx.</summary>
    internal static class Resources
    {
        private static global::System.Resources.ResourceManager resourceManager;

        internal static global::System.Resources.ResourceManager ResourceManager =>
            resourceManager ?? (resourceManager = new global::System.Resources.ResourceManager("FortisDtmKernelPresenters.Properties.Resources", typeof(Resources).Assembly));

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        internal static string ADDRESS => ResourceManager.GetString("ADDRESS", Culture);
        internal static string CARD => ResourceManager.GetString("CARD", Culture);
        internal static string CHARACTERISTICS => ResourceManager.GetString("CHARACTERISTICS", Culture);
        internal static string DEVICE_NAME => ResourceManager.GetString("DEVICE_NAME", Culture);
        internal static string EXPORT_MSG_BOX_TITLE => ResourceManager.GetString("EXPORT_MSG_BOX_TITLE", Culture);
        internal static string EXPORT_TOPOLOGY_HEADER => ResourceManager.GetString("EXPORT_TOPOLOGY_HEADER", Culture);
        internal static string EXPORT_TOPOLOGY_SUCCESSFUL => ResourceManager.GetString("EXPORT_TOPOLOGY_SUCCESSFUL", Culture);
        internal static string EXPORT_TOPOLOGY_UNSUCCESSFUL => ResourceManager.GetString("EXPORT_TOPOLOGY_UNSUCCESSFUL", Culture);
        internal static string FIELDBUS => ResourceManager.GetString("FIELDBUS", Culture);
        internal static string FILEPATH_EXTENSION => ResourceManager.GetString("FILEPATH_EXTENSION", Culture);
        internal static string FILEPATH_EXTENSION_EXPORT => ResourceManager.GetString("FILEPATH_EXTENSION_EXPORT", Culture);
        internal static string HARDWARE_TYPE => ResourceManager.GetString("HARDWARE_TYPE", Culture);
        internal static string NOMINAL_CURRENT => ResourceManager.GetString("NOMINAL_CURRENT", Culture);
        internal static string NOMINAL_POWER => ResourceManager.GetString("NOMINAL_POWER", Culture);
        internal static string NOT_AVAILABLE => ResourceManager.GetString("NOT_AVAILABLE", Culture);
        internal static string PDF_EXTENSTION => ResourceManager.GetString("PDF_EXTENSTION", Culture);
        internal static string REFERENCE => ResourceManager.GetString("REFERENCE", Culture);
        internal static string SERIAL_NUMBER => ResourceManager.GetString("SERIAL_NUMBER", Culture);
        internal static string STRUCTURE => ResourceManager.GetString("STRUCTURE", Culture);
        internal static string SUPPLY_VOLTAGE => ResourceManager.GetString("SUPPLY_VOLTAGE", Culture);
        internal static string VERSION => ResourceManager.GetString("VERSION", Culture);
    }
}
