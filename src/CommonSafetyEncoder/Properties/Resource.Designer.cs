namespace CommonSafetyEncoder.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    internal class Resource
    {
        private static global::System.Resources.ResourceManager resourceMan;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (object.ReferenceEquals(resourceMan, null))
                {
                    resourceMan = new global::System.Resources.ResourceManager("CommonSafetyEncoder.Properties.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture { get; set; }

        /// <summary>
        ///   Looks up a localized string similar to The safety configuration could not be exported: the DTM and the device passwords differ, or its CRC doesn't match the validated configuration.
        /// </summary>
        internal static string ExportErrorDescription
        {
            get { return ResourceManager.GetString("ExportErrorDescription", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Safety configuration export.
        /// </summary>
        internal static string ExportErrorHeader
        {
            get { return ResourceManager.GetString("ExportErrorHeader", Culture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The safety configuration could not be validated.
        /// </summary>
        internal static string SafetyConfValidationFailure
        {
            get { return ResourceManager.GetString("SafetyConfValidationFailure", Culture); }
        }
    }
}
