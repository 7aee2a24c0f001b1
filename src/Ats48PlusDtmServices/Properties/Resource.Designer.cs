namespace Ats48PlusDtmServices.Properties {
    
    
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "16.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {
        
        private static global::System.Resources.ResourceManager resourceMan;
        
        private static global::System.Globalization.CultureInfo resourceCulture;
        
        [global::System.Diagnostics.CodeAnalysis.SuppressMessageAttribute("Microsoft.Performance", "CA1811:AvoidUncalledPrivateCode")]
        internal Resource() {
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("Ats48PlusDtmServices.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }
        
        [global::System.ComponentModel.EditorBrowsableAttribute(global::System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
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
        
        internal static string HELP_FILE_NOT_EXIST {
            get {
                return ResourceManager.GetString("HELP_FILE_NOT_EXIST", resourceCulture);
            }
        }
        
        internal static string HELP_FILE_NOT_VALID {
            get {
                return ResourceManager.GetString("HELP_FILE_NOT_VALID", resourceCulture);
            }
        }
        
        internal static string Message_Title_HelpFile {
            get {
                return ResourceManager.GetString("Message_Title_HelpFile", resourceCulture);
            }
        }
        
        internal static string ParameterOutOfRange {
            get {
                return ResourceManager.GetString("ParameterOutOfRange", resourceCulture);
            }
        }
        
        internal static string ParamNotFound {
            get {
                return ResourceManager.GetString("ParamNotFound", resourceCulture);
            }
        }
    }
}
