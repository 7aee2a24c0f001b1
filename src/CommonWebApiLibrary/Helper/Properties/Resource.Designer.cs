namespace CommonWebApiLibrary.Helper.Properties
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
                    resourceMan = new System.Resources.ResourceManager("CommonWebApiLibrary.Helper.Properties.Resource",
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
        ///   Looks up a localized string similar to An unexpected error occurred while contacting the asset service.
        /// </summary>
        internal static string APM_UnexpectedError
        {
            get { return ResourceManager.GetString("APM_UnexpectedError", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The asset service refused the access rights of this user.
        /// </summary>
        internal static string Authorization_Error
        {
            get { return ResourceManager.GetString("Authorization_Error", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The asset service could not accept the request.
        /// </summary>
        internal static string BadRequest_Error
        {
            get { return ResourceManager.GetString("BadRequest_Error", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The asset already exists in the asset service.
        /// </summary>
        internal static string Conflict_Error
        {
            get { return ResourceManager.GetString("Conflict_Error", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Please contact your support team.
        /// </summary>
        internal static string Contact_Msg
        {
            get { return ResourceManager.GetString("Contact_Msg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to This user is not allowed to change this asset.
        /// </summary>
        internal static string Forbidden_Error
        {
            get { return ResourceManager.GetString("Forbidden_Error", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Some assets could not be updated:
        /// </summary>
        internal static string PartialUpdate_Error
        {
            get { return ResourceManager.GetString("PartialUpdate_Error", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The asset was not found in the asset service.
        /// </summary>
        internal static string ResourceNotFound_Error
        {
            get { return ResourceManager.GetString("ResourceNotFound_Error", resourceCulture); }
        }
    }
}
