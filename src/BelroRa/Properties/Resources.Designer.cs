namespace BelroRa.Properties {
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resources {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resources() {
        }
        
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    resourceMan = new global::System.Resources.ResourceManager("BelroRa.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }
        
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }
        
        internal static global::System.Drawing.Bitmap info {
            get {
                return ((global::System.Drawing.Bitmap)(ResourceManager.GetObject("info", resourceCulture)));
            }
        }
        
        internal static string CHECKING_DEVICE_STATUS {
            get {
                return ResourceManager.GetString("CHECKING_DEVICE_STATUS", resourceCulture);
            }
        }
        
        internal static string COULD_NOT_WRITE_PARAMETER {
            get {
                return ResourceManager.GetString("COULD_NOT_WRITE_PARAMETER", resourceCulture);
            }
        }
        
        internal static string ERROR_CANNOT_UNLOCK {
            get {
                return ResourceManager.GetString("ERROR_CANNOT_UNLOCK", resourceCulture);
            }
        }
        
        internal static string ERROR_UPLOAD_ABORTED_FIRMWARE_VERSION {
            get {
                return ResourceManager.GetString("ERROR_UPLOAD_ABORTED_FIRMWARE_VERSION", resourceCulture);
            }
        }
        
        internal static string ErrorReadingFile {
            get {
                return ResourceManager.GetString("ErrorReadingFile", resourceCulture);
            }
        }
        
        internal static string ErrorReadingFilePath {
            get {
                return ResourceManager.GetString("ErrorReadingFilePath", resourceCulture);
            }
        }
        
        internal static string FWC_STMT_CONNECTED_DEVICE_INCONSISTENT {
            get {
                return ResourceManager.GetString("FWC_STMT_CONNECTED_DEVICE_INCONSISTENT", resourceCulture);
            }
        }
        
        internal static string FWC_STMT_CONNECTED_DRIVE_INCONSISTENT {
            get {
                return ResourceManager.GetString("FWC_STMT_CONNECTED_DRIVE_INCONSISTENT", resourceCulture);
            }
        }
        
        internal static string FWC_STMT_TITLE {
            get {
                return ResourceManager.GetString("FWC_STMT_TITLE", resourceCulture);
            }
        }
        
        internal static string FWC_STMT_UPLOAD_AVOIDANCE_DEVICE_INCONST {
            get {
                return ResourceManager.GetString("FWC_STMT_UPLOAD_AVOIDANCE_DEVICE_INCONST", resourceCulture);
            }
        }
        
        internal static string FWC_STMT_UPLOAD_AVOIDANCE_DRIVE_INCONST {
            get {
                return ResourceManager.GetString("FWC_STMT_UPLOAD_AVOIDANCE_DRIVE_INCONST", resourceCulture);
            }
        }
        
        internal static string FWC_STMT_UPLOAD_AVOIDANCE_SUPIRIOR {
            get {
                return ResourceManager.GetString("FWC_STMT_UPLOAD_AVOIDANCE_SUPIRIOR", resourceCulture);
            }
        }
        
        internal static string IPMODE_FIXED {
            get {
                return ResourceManager.GetString("IPMODE_FIXED", resourceCulture);
            }
        }
        
        internal static string MESSAGE_REFRESH_SUCCESSFULL {
            get {
                return ResourceManager.GetString("MESSAGE_REFRESH_SUCCESSFULL", resourceCulture);
            }
        }
        
        internal static string MESSAGE_UPLOAD_SUCCESSFULL {
            get {
                return ResourceManager.GetString("MESSAGE_UPLOAD_SUCCESSFULL", resourceCulture);
            }
        }
        
        internal static string Message_Online_compare_in_progress {
            get {
                return ResourceManager.GetString("Message_Online_compare_in_progress", resourceCulture);
            }
        }
        
        internal static string Message_Refresh_Warn_EqualData {
            get {
                return ResourceManager.GetString("Message_Refresh_Warn_EqualData", resourceCulture);
            }
        }
        
        internal static string Message_Title_Refresh_Status {
            get {
                return ResourceManager.GetString("Message_Title_Refresh_Status", resourceCulture);
            }
        }
        
        internal static string Message_Title_Upload_Status {
            get {
                return ResourceManager.GetString("Message_Title_Upload_Status", resourceCulture);
            }
        }
        
        internal static string REFRESHING_DATA {
            get {
                return ResourceManager.GetString("REFRESHING_DATA", resourceCulture);
            }
        }
        
        internal static string TO_DEVICE {
            get {
                return ResourceManager.GetString("TO_DEVICE", resourceCulture);
            }
        }
        
        internal static string UPLOADING_CONFIG_DATA {
            get {
                return ResourceManager.GetString("UPLOADING_CONFIG_DATA", resourceCulture);
            }
        }
        
        internal static string UploadParameters {
            get {
                return ResourceManager.GetString("UploadParameters", resourceCulture);
            }
        }
        
        internal static string UploadingParameters {
            get {
                return ResourceManager.GetString("UploadingParameters", resourceCulture);
            }
        }
        
        internal static string WriteProgress {
            get {
                return ResourceManager.GetString("WriteProgress", resourceCulture);
            }
        }
    }
}
