namespace CommonDiagnosticsFileDecoder.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings, etc.
    /// </summary>
    [System.CodeDom.Compiler.GeneratedCodeAttribute("System.Resources.Tools.StronglyTypedResourceBuilder", "17.0.0.0")]
    [System.Diagnostics.DebuggerNonUserCodeAttribute()]
    internal class Resource
    {
        private static System.Resources.ResourceManager resourceMan;

        private static System.Globalization.CultureInfo resourceCulture;

        internal Resource()
        {
        }

        /// <summary>
        ///   Returns the cached ResourceManager instance used by this class.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new System.Resources.ResourceManager("CommonDiagnosticsFileDecoder.Properties.Resource", typeof(Resource).Assembly);
                }
                return resourceMan;
            }
        }

        /// <summary>
        ///   Overrides the current thread's CurrentUICulture property for all
        ///   resource lookups using this strongly typed resource class.
        /// </summary>
        [System.ComponentModel.EditorBrowsableAttribute(System.ComponentModel.EditorBrowsableState.Advanced)]
        internal static System.Globalization.CultureInfo Culture
        {
            get
            {
                return resourceCulture;
            }
            set
            {
                resourceCulture = value;
            }
        }

        internal static string Fdr_ClientStatus_App
        {
            get { return ResourceManager.GetString("Fdr_ClientStatus_App", resourceCulture); }
        }

        internal static string Fdr_ClientStatus_CriticalFault
        {
            get { return ResourceManager.GetString("Fdr_ClientStatus_CriticalFault", resourceCulture); }
        }

        internal static string Fdr_ClientStatus_Fallback
        {
            get { return ResourceManager.GetString("Fdr_ClientStatus_Fallback", resourceCulture); }
        }

        internal static string Fdr_ClientStatus_Get
        {
            get { return ResourceManager.GetString("Fdr_ClientStatus_Get", resourceCulture); }
        }

        internal static string Fdr_ClientStatus_Idle
        {
            get { return ResourceManager.GetString("Fdr_ClientStatus_Idle", resourceCulture); }
        }

        internal static string Fdr_ClientStatus_Init
        {
            get { return ResourceManager.GetString("Fdr_ClientStatus_Init", resourceCulture); }
        }

        internal static string Fdr_ClientStatus_IpConfiguring
        {
            get { return ResourceManager.GetString("Fdr_ClientStatus_IpConfiguring", resourceCulture); }
        }

        internal static string Fdr_ClientStatus_Operational
        {
            get { return ResourceManager.GetString("Fdr_ClientStatus_Operational", resourceCulture); }
        }

        internal static string Fdr_ClientStatus_Ready
        {
            get { return ResourceManager.GetString("Fdr_ClientStatus_Ready", resourceCulture); }
        }

        internal static string Fdr_ClientStatus_Set
        {
            get { return ResourceManager.GetString("Fdr_ClientStatus_Set", resourceCulture); }
        }

        internal static string Fdr_ClientStatus_UnConfigured
        {
            get { return ResourceManager.GetString("Fdr_ClientStatus_UnConfigured", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_CorruptFile
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_CorruptFile", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_CRCMismatch
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_CRCMismatch", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_DeviceParameterMismatch
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_DeviceParameterMismatch", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_EmptyFile
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_EmptyFile", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_FdrOperational
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_FdrOperational", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_FileSizeIncorrect
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_FileSizeIncorrect", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_Idle
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_Idle", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_InvalidFileName
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_InvalidFileName", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_No
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_No", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_NoFile
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_NoFile", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_NoFileHost
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_NoFileHost", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_NoResponse
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_NoResponse", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_OpenFail
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_OpenFail", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_OpenFailServer
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_OpenFailServer", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_ParametersInvalid
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_ParametersInvalid", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_ReadFail
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_ReadFail", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_ReadFailServer
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_ReadFailServer", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_SectionCountMismatch
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_SectionCountMismatch", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_SizeFail
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_SizeFail", resourceCulture); }
        }

        internal static string Fdr_TransferStatus_Uninitialized
        {
            get { return ResourceManager.GetString("Fdr_TransferStatus_Uninitialized", resourceCulture); }
        }
    }
}
