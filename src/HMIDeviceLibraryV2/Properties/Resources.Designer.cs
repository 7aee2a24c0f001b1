namespace HMIDeviceLibraryV2.Properties {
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
                    resourceMan = new global::System.Resources.ResourceManager("HMIDeviceLibraryV2.Properties.Resources", typeof(Resources).Assembly);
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

        internal static string HELP_CONTEXT_TOOLTIP_TEXT {
            get {
                return ResourceManager.GetString("HELP_CONTEXT_TOOLTIP_TEXT", resourceCulture);
            }
        }

        internal static string LOCATING_DEVICE_TEXT {
            get {
                return ResourceManager.GetString("LOCATING_DEVICE_TEXT", resourceCulture);
            }
        }

        internal static global::System.Drawing.Bitmap LED_ON {
            get {
                object obj = ResourceManager.GetObject("LED_ON", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap LED_OFF {
            get {
                object obj = ResourceManager.GetObject("LED_OFF", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap LED_OFF_Grey {
            get {
                object obj = ResourceManager.GetObject("LED_OFF_Grey", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }

        internal static global::System.Drawing.Bitmap DarkGreen {
            get {
                object obj = ResourceManager.GetObject("DarkGreen", resourceCulture);
                return ((global::System.Drawing.Bitmap)(obj));
            }
        }
    }
}
