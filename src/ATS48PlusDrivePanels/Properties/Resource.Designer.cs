namespace ATS48PlusDrivePanels.Properties {
    using System;


    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [global::System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [global::System.Diagnostics.DebuggerNonUserCodeAttribute()]
    [global::System.Runtime.CompilerServices.CompilerGeneratedAttribute()]
    internal class Resource {

        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal Resource() {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        internal static global::System.Resources.ResourceManager ResourceManager {
            get {
                if (object.ReferenceEquals(resourceMan, null)) {
                    global::System.Resources.ResourceManager temp = new global::System.Resources.ResourceManager("ATS48PlusDrivePanels.Properties.Resource", typeof(Resource).Assembly);
                    resourceMan = temp;
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        internal static global::System.Globalization.CultureInfo Culture {
            get {
                return resourceCulture;
            }
            set {
                resourceCulture = value;
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Alarm_24 {
            get {
                object obj = ResourceManager.GetObject("Alarm_24", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Alarm_gray {
            get {
                object obj = ResourceManager.GetObject("Alarm_gray", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized resource of type System.Drawing.Bitmap.
        /// </summary>
        internal static System.Drawing.Bitmap Settings {
            get {
                object obj = ResourceManager.GetObject("Settings", resourceCulture);
                return ((System.Drawing.Bitmap)(obj));
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarms not assigned in groups.
        /// </summary>
        internal static string ALARMS_NOT_ASSIGNED_IN_GROUPS {
            get {
                return ResourceManager.GetString("ALARMS_NOT_ASSIGNED_IN_GROUPS", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Close.
        /// </summary>
        internal static string ALARM_CLOSEBUTTON_VALUE {
            get {
                return ResourceManager.GetString("ALARM_CLOSEBUTTON_VALUE", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm group 1.
        /// </summary>
        internal static string ALARM_GROUP_1 {
            get {
                return ResourceManager.GetString("ALARM_GROUP_1", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm group 2.
        /// </summary>
        internal static string ALARM_GROUP_2 {
            get {
                return ResourceManager.GetString("ALARM_GROUP_2", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm group 3.
        /// </summary>
        internal static string ALARM_GROUP_3 {
            get {
                return ResourceManager.GetString("ALARM_GROUP_3", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm group 4.
        /// </summary>
        internal static string ALARM_GROUP_4 {
            get {
                return ResourceManager.GetString("ALARM_GROUP_4", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm group 5.
        /// </summary>
        internal static string ALARM_GROUP_5 {
            get {
                return ResourceManager.GetString("ALARM_GROUP_5", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Alarm history.
        /// </summary>
        internal static string ALARM_HISTORY {
            get {
                return ResourceManager.GetString("ALARM_HISTORY", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to OK.
        /// </summary>
        internal static string ALARM_OKBUTTON_VALUE {
            get {
                return ResourceManager.GetString("ALARM_OKBUTTON_VALUE", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Current alarm.
        /// </summary>
        internal static string CURRENT_ALARM {
            get {
                return ResourceManager.GetString("CURRENT_ALARM", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to No alarms.
        /// </summary>
        internal static string NO_ALARMS_DISPLAY_VALUE {
            get {
                return ResourceManager.GetString("NO_ALARMS_DISPLAY_VALUE", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Parameter details.
        /// </summary>
        internal static string PARAMETER_DETAILS {
            get {
                return ResourceManager.GetString("PARAMETER_DETAILS", resourceCulture);
            }
        }

        /// <summary>
        ///   Looks up a localized string similar to Time.
        /// </summary>
        internal static string TimeLabelWarningHistory {
            get {
                return ResourceManager.GetString("TimeLabelWarningHistory", resourceCulture);
            }
        }
    }
}
