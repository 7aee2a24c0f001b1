namespace AtsBasicInterpreter.Properties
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

        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("AtsBasicInterpreter.Properties.Resource",
                        typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        internal static System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to Error Opening The File Path.
        /// </summary>
        internal static string CYBERSECURITY_ERROROPENINGFILEPATH
        {
            get { return ResourceManager.GetString("CYBERSECURITY_ERROROPENINGFILEPATH", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check if the specified method actually exists... Try again or cancel..
        /// </summary>
        internal static string CYBERSECURITY_TRYAGAINORCANCEL
        {
            get { return ResourceManager.GetString("CYBERSECURITY_TRYAGAINORCANCEL", resourceCulture); }
        }
    }
}
