namespace AtsBasicProtocolServices.Properties
{
    [System.CodeDom.Compiler.GeneratedCode("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCode]
    internal class Resource
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resource()
        {
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("AtsBasicProtocolServices.Properties.Resource",
                        typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        [System.ComponentModel.EditorBrowsable(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        internal static string CheckingDriveStatus
        {
            get { return ResourceManager.GetString("CheckingDriveStatus", resourceCulture); }
        }

        internal static string CouldNotWriteParameter
        {
            get { return ResourceManager.GetString("CouldNotWriteParameter", resourceCulture); }
        }

        internal static string CYBERSECURITY_ERROROPENINGFILEPATH
        {
            get { return ResourceManager.GetString("CYBERSECURITY_ERROROPENINGFILEPATH", resourceCulture); }
        }

        internal static string CYBERSECURITY_TRYAGAINORCANCEL
        {
            get { return ResourceManager.GetString("CYBERSECURITY_TRYAGAINORCANCEL", resourceCulture); }
        }

        internal static string DownloadingParameters
        {
            get { return ResourceManager.GetString("DownloadingParameters", resourceCulture); }
        }

        internal static string ErrorReadingFile
        {
            get { return ResourceManager.GetString("ErrorReadingFile", resourceCulture); }
        }

        internal static string ErrorReadingFilePath
        {
            get { return ResourceManager.GetString("ErrorReadingFilePath", resourceCulture); }
        }

        internal static string Failed_Area
        {
            get { return ResourceManager.GetString("Failed_Area", resourceCulture); }
        }

        internal static byte[] MANIFEST
        {
            get { return (byte[])ResourceManager.GetObject("MANIFEST", resourceCulture); }
        }

        internal static string Message_Download_Data
        {
            get { return ResourceManager.GetString("Message_Download_Data", resourceCulture); }
        }

        internal static string Message_Download_Warn_Signature_Update_Message
        {
            get { return ResourceManager.GetString("Message_Download_Warn_Signature_Update_Message", resourceCulture); }
        }

        internal static string Message_Download_Warn_Signature_Update_Unity_Message
        {
            get { return ResourceManager.GetString("Message_Download_Warn_Signature_Update_Unity_Message", resourceCulture); }
        }

        internal static string Message_Refresh_SuccessFul
        {
            get { return ResourceManager.GetString("Message_Refresh_SuccessFul", resourceCulture); }
        }

        internal static string Message_Refresh_Warn_EqualData
        {
            get { return ResourceManager.GetString("Message_Refresh_Warn_EqualData", resourceCulture); }
        }

        internal static string Message_Title_Download_Status
        {
            get { return ResourceManager.GetString("Message_Title_Download_Status", resourceCulture); }
        }

        internal static string Message_Title_Refresh_Status
        {
            get { return ResourceManager.GetString("Message_Title_Refresh_Status", resourceCulture); }
        }

        internal static string Message_Title_Upload_Status
        {
            get { return ResourceManager.GetString("Message_Title_Upload_Status", resourceCulture); }
        }

        internal static string Message_Title_Upload_Status1
        {
            get { return ResourceManager.GetString("Message_Title_Upload_Status1", resourceCulture); }
        }

        internal static string No_Fault_Lbl
        {
            get { return ResourceManager.GetString("No_Fault_Lbl", resourceCulture); }
        }

        internal static string NoWarning
        {
            get { return ResourceManager.GetString("NoWarning", resourceCulture); }
        }

        internal static string RefreshingData
        {
            get { return ResourceManager.GetString("RefreshingData", resourceCulture); }
        }

        internal static string Stack_Trace
        {
            get { return ResourceManager.GetString("Stack_Trace", resourceCulture); }
        }

        internal static string ToDevice
        {
            get { return ResourceManager.GetString("ToDevice", resourceCulture); }
        }

        internal static string UploadingConfigData
        {
            get { return ResourceManager.GetString("UploadingConfigData", resourceCulture); }
        }

        internal static string UploadingParameters
        {
            get { return ResourceManager.GetString("UploadingParameters", resourceCulture); }
        }

        internal static string UploadParameters
        {
            get { return ResourceManager.GetString("UploadParameters", resourceCulture); }
        }

        internal static string WarningYes
        {
            get { return ResourceManager.GetString("WarningYes", resourceCulture); }
        }

        internal static string WriteProgress
        {
            get { return ResourceManager.GetString("WriteProgress", resourceCulture); }
        }
    }
}
