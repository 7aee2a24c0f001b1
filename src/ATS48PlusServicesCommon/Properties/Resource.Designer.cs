namespace ATS48PlusServicesCommon.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        internal Resource() {
        }
        
        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ATS48PlusServicesCommon.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        internal static string Erroe_Upload_Aborted_FW_Version {
            get {
                return ResourceManager.GetString("Erroe_Upload_Aborted_FW_Version", resourceCulture);
            }
        }

        internal static string EtherNetIP {
            get {
                return ResourceManager.GetString("EtherNetIP", resourceCulture);
            }
        }
        
        internal static string FWCompatibility_Stmt_Upload_Avoidance_Device_INCONST {
            get {
                return ResourceManager.GetString("FWCompatibility_Stmt_Upload_Avoidance_Device_INCONST", resourceCulture);
            }
        }
        
        internal static string FWCompatibility_Stmt_Upload_Avoidance_Drive_Inconst {
            get {
                return ResourceManager.GetString("FWCompatibility_Stmt_Upload_Avoidance_Drive_Inconst", resourceCulture);
            }
        }
        
        internal static string FWCompatibility_Stmt_Upload_Avoidance_Supirior {
            get {
                return ResourceManager.GetString("FWCompatibility_Stmt_Upload_Avoidance_Supirior", resourceCulture);
            }
        }
        
        internal static string FWCompatibilityStmtTitle {
            get {
                return ResourceManager.GetString("FWCompatibilityStmtTitle", resourceCulture);
            }
        }
        
        internal static System.Drawing.Bitmap info {
            get {
                object obj = ResourceManager.GetObject("info", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }
        
        internal static string IpModeBootTp {
            get {
                return ResourceManager.GetString("IpModeBootTp", resourceCulture);
            }
        }
        
        internal static string IpModeDHCP {
            get {
                return ResourceManager.GetString("IpModeDHCP", resourceCulture);
            }
        }
        
        internal static string IpModeFixedAddress {
            get {
                return ResourceManager.GetString("IpModeFixedAddress", resourceCulture);
            }
        }
        
        internal static string Message_Title_Upload_Status {
            get {
                return ResourceManager.GetString("Message_Title_Upload_Status", resourceCulture);
            }
        }
        
        internal static string Modbus_TCP {
            get {
                return ResourceManager.GetString("Modbus_TCP", resourceCulture);
            }
        }
    }
}
