namespace GUIDeviceLibrary.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("GUIDeviceLibrary.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string ColumnName_Device {
            get {
                return ResourceManager.GetString("ColumnName_Device", resourceCulture);
            }
        }

        internal static string ColumnName_Project {
            get {
                return ResourceManager.GetString("ColumnName_Project", resourceCulture);
            }
        }

        internal static string HeaderColumnName_ImportProject {
            get {
                return ResourceManager.GetString("HeaderColumnName_ImportProject", resourceCulture);
            }
        }

        internal static string Message_FirstActivationDialogTitle {
            get {
                return ResourceManager.GetString("Message_FirstActivationDialogTitle", resourceCulture);
            }
        }

        internal static string Message_FirstActivationDialogHeader {
            get {
                return ResourceManager.GetString("Message_FirstActivationDialogHeader", resourceCulture);
            }
        }

        internal static string Message_FirstActivationDialogBody {
            get {
                return ResourceManager.GetString("Message_FirstActivationDialogBody", resourceCulture);
            }
        }

        internal static string Message_FirstActivationDialogFooter {
            get {
                return ResourceManager.GetString("Message_FirstActivationDialogFooter", resourceCulture);
            }
        }

        internal static string Message_CommandActiveDialogTitle {
            get {
                return ResourceManager.GetString("Message_CommandActiveDialogTitle", resourceCulture);
            }
        }

        internal static string Message_CommandActiveDialogHeader {
            get {
                return ResourceManager.GetString("Message_CommandActiveDialogHeader", resourceCulture);
            }
        }

        internal static string Message_CommandActiveDialogBody {
            get {
                return ResourceManager.GetString("Message_CommandActiveDialogBody", resourceCulture);
            }
        }

        internal static string Message_CommandActiveDialogFailure {
            get {
                return ResourceManager.GetString("Message_CommandActiveDialogFailure", resourceCulture);
            }
        }

        internal static string Message_CommandActiveDialogFooter {
            get {
                return ResourceManager.GetString("Message_CommandActiveDialogFooter", resourceCulture);
            }
        }

        internal static string Message_StoreCompare {
            get {
                return ResourceManager.GetString("Message_StoreCompare", resourceCulture);
            }
        }

        internal static string Message_TryStore {
            get {
                return ResourceManager.GetString("Message_TryStore", resourceCulture);
            }
        }

        internal static string Message_UploadCompare {
            get {
                return ResourceManager.GetString("Message_UploadCompare", resourceCulture);
            }
        }

        internal static string Message_ImportCompare {
            get {
                return ResourceManager.GetString("Message_ImportCompare", resourceCulture);
            }
        }

        internal static string Message_TryImport {
            get {
                return ResourceManager.GetString("Message_TryImport", resourceCulture);
            }
        }
    }
}
