namespace FortisParametersManager.Properties {
    using System;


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
                    resourceMan = new global::System.Resources.ResourceManager("FortisParametersManager.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string ConfChangeInProgress {
            get {
                return ResourceManager.GetString("ConfChangeInProgress", resourceCulture);
            }
        }

        internal static string Dpac_Ethernet_Node_Message {
            get {
                return ResourceManager.GetString("Dpac_Ethernet_Node_Message", resourceCulture);
            }
        }

        internal static string Dpac_IOProfile_Node_Message {
            get {
                return ResourceManager.GetString("Dpac_IOProfile_Node_Message", resourceCulture);
            }
        }

        internal static string DpacNode {
            get {
                return ResourceManager.GetString("DpacNode", resourceCulture);
            }
        }

        internal static string DpacProfileNode {
            get {
                return ResourceManager.GetString("DpacProfileNode", resourceCulture);
            }
        }

        internal static string INITIALIZING_PARAMETERS {
            get {
                return ResourceManager.GetString("INITIALIZING_PARAMETERS", resourceCulture);
            }
        }

        internal static string Invalid_Assembly {
            get {
                return ResourceManager.GetString("Invalid_Assembly", resourceCulture);
            }
        }

        internal static string UPDATE_GATTINGOFF {
            get {
                return ResourceManager.GetString("UPDATE_GATTINGOFF", resourceCulture);
            }
        }
    }
}
