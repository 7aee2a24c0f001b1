namespace ScopeGUI.Properties
{
    using System.Globalization;
    using System.Resources;

    /// <summary>The strings of the scope, from Resources.resx.</summary>
    internal static class Resources
    {
        private static readonly ResourceManager resourceManager = new ResourceManager("ScopeGUI.Properties.Resources", typeof(Resources).Assembly);

        internal static CultureInfo Culture { get; set; }

        internal static string ConfigurationEXPORT => resourceManager.GetString("ConfigurationEXPORT", Culture);

        internal static string CopyTrace_Filter => resourceManager.GetString("CopyTrace_Filter", Culture);

        internal static string Exception_ExportTrace_Failed => resourceManager.GetString("Exception_ExportTrace_Failed", Culture);

        internal static string Exception_ImportTrace_Failed => resourceManager.GetString("Exception_ImportTrace_Failed", Culture);

        internal static string Exception_ImportTrace_InvalidFile => resourceManager.GetString("Exception_ImportTrace_InvalidFile", Culture);

        internal static string Exception_NullArgs => resourceManager.GetString("Exception_NullArgs", Culture);

        internal static string Exception_OpenConfig_DeviceMisMatch => resourceManager.GetString("Exception_OpenConfig_DeviceMisMatch", Culture);

        internal static string Exception_OpenConfig_Failed => resourceManager.GetString("Exception_OpenConfig_Failed", Culture);

        internal static string Exception_OpenConfig_InvalidFile => resourceManager.GetString("Exception_OpenConfig_InvalidFile", Culture);

        internal static string Exception_SaveConfig_Failed => resourceManager.GetString("Exception_SaveConfig_Failed", Culture);

        internal static string Exception_SaveTraces_Failed => resourceManager.GetString("Exception_SaveTraces_Failed", Culture);

        internal static string Exception_UnAuthorisedFileAccess => resourceManager.GetString("Exception_UnAuthorisedFileAccess", Culture);

        internal static string ExportTITLE => resourceManager.GetString("ExportTITLE", Culture);

        internal static string Message_ConfigOverwrite => resourceManager.GetString("Message_ConfigOverwrite", Culture);

        internal static string Message_DeleteAllTraces => resourceManager.GetString("Message_DeleteAllTraces", Culture);

        internal static string Message_Title_DeleteAllTrace => resourceManager.GetString("Message_Title_DeleteAllTrace", Culture);

        internal static string Message_Title_Error => resourceManager.GetString("Message_Title_Error", Culture);

        internal static string Message_Title_Warning => resourceManager.GetString("Message_Title_Warning", Culture);

        internal static string ScopeConfig_FileFilter => resourceManager.GetString("ScopeConfig_FileFilter", Culture);

        internal static string Setting_Untitled_FileName => resourceManager.GetString("Setting_Untitled_FileName", Culture);

        internal static string Setting_Untitled_TraceFileName => resourceManager.GetString("Setting_Untitled_TraceFileName", Culture);

        internal static string TraceEXPORT => resourceManager.GetString("TraceEXPORT", Culture);

        internal static string TraceEXPORTTITLE => resourceManager.GetString("TraceEXPORTTITLE", Culture);

        internal static string TraceExport_FileFilter => resourceManager.GetString("TraceExport_FileFilter", Culture);

        internal static string TraceImage_FileName => resourceManager.GetString("TraceImage_FileName", Culture);

        internal static string TraceImport_FileFilter => resourceManager.GetString("TraceImport_FileFilter", Culture);

        internal static string USER_CONFIRMATION_ON_TYPE_CHANGE => resourceManager.GetString("USER_CONFIRMATION_ON_TYPE_CHANGE", Culture);

        internal static string USER_CONFIRMATION_ON_TYPE_CHANGE_TITLE => resourceManager.GetString("USER_CONFIRMATION_ON_TYPE_CHANGE_TITLE", Culture);
    }
}
