namespace RENLAVO.SysDev.Properties
{
    /// <summary>
    ///   A strongly-typed resource class, for looking up localized strings.
    /// </summary>
    internal class Resources
    {
        private static global::System.Resources.ResourceManager resourceMan;

        private static global::System.Globalization.CultureInfo resourceCulture;

        internal static global::System.Resources.ResourceManager ResourceManager
        {
            get
            {
                if (resourceMan == null)
                {
                    resourceMan = new global::System.Resources.ResourceManager("RENLAVO.SysDev.Properties.Resources", typeof(Resources).Assembly);
                }
                return resourceMan;
            }
        }

        internal static global::System.Globalization.CultureInfo Culture
        {
            get { return resourceCulture; }
            set { resourceCulture = value; }
        }

        /// <summary>
        ///   Looks up a localized string similar to The connection with the device is lost.
        /// </summary>
        internal static string CONNECTION_LOST
        {
            get { return ResourceManager.GetString("CONNECTION_LOST", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The connection with the device is lost. The changes not yet applied to the device are kept in the DTM.
        /// </summary>
        internal static string CONNECTION_LOST_WHEN_NON_APPLIED_CHANGES
        {
            get { return ResourceManager.GetString("CONNECTION_LOST_WHEN_NON_APPLIED_CHANGES", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The device cannot be disconnected while the command panel or the control panel is active.
        /// </summary>
        internal static string DISCONNECT_REFUSED_DURING_COMMAND_ACTIVE_MESSAGE
        {
            get { return ResourceManager.GetString("DISCONNECT_REFUSED_DURING_COMMAND_ACTIVE_MESSAGE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disconnection refused.
        /// </summary>
        internal static string DISCONNECT_REFUSED_DURING_COMMAND_ACTIVE_TITLE
        {
            get { return ResourceManager.GetString("DISCONNECT_REFUSED_DURING_COMMAND_ACTIVE_TITLE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The device cannot be disconnected during a scope acquisition.
        /// </summary>
        internal static string DISCONNECT_REFUSED_DURING_SCOPE_ACQUISITION_MESSAGE
        {
            get { return ResourceManager.GetString("DISCONNECT_REFUSED_DURING_SCOPE_ACQUISITION_MESSAGE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Disconnection refused.
        /// </summary>
        internal static string DISCONNECT_REFUSED_DURING_SCOPE_ACQUISITION_TITLE
        {
            get { return ResourceManager.GetString("DISCONNECT_REFUSED_DURING_SCOPE_ACQUISITION_TITLE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The DTM is offline.
        /// </summary>
        internal static string DTM_IS_OFFLINE
        {
            get { return ResourceManager.GetString("DTM_IS_OFFLINE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Another DTM is already connected to this device.
        /// </summary>
        internal static string MESSAGE_ANOTHER_DTM_IN_SYNC_MODE
        {
            get { return ResourceManager.GetString("MESSAGE_ANOTHER_DTM_IN_SYNC_MODE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The device could not be identified.
        /// </summary>
        internal static string MESSAGE_IDENTIFICATION_ERROR
        {
            get { return ResourceManager.GetString("MESSAGE_IDENTIFICATION_ERROR", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Identification.
        /// </summary>
        internal static string MESSAGE_IDENTIFICATION_TITLE
        {
            get { return ResourceManager.GetString("MESSAGE_IDENTIFICATION_TITLE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file could not be imported.
        /// </summary>
        internal static string MESSAGE_IMPORT_ERROR
        {
            get { return ResourceManager.GetString("MESSAGE_IMPORT_ERROR", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Import error.
        /// </summary>
        internal static string MESSAGE_IMPORT_ERROR_TITLE
        {
            get { return ResourceManager.GetString("MESSAGE_IMPORT_ERROR_TITLE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The topology of the device does not match the topology of the DTM.
        /// </summary>
        internal static string MESSAGE_TOPOLOGY_IS_NOT_CONSTISTENT
        {
            get { return ResourceManager.GetString("MESSAGE_TOPOLOGY_IS_NOT_CONSTISTENT", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The configuration of the DTM will be replaced by the configuration of the device. Do you want to continue.
        /// </summary>
        internal static string MESSAGE_UPLOAD_CONFIRMATION
        {
            get { return ResourceManager.GetString("MESSAGE_UPLOAD_CONFIRMATION", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Upload.
        /// </summary>
        internal static string MESSAGE_UPLOAD_CONFIRMATION_TITLE
        {
            get { return ResourceManager.GetString("MESSAGE_UPLOAD_CONFIRMATION_TITLE", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The integrity of the file cannot be verified. Do you want to open it anyway.
        /// </summary>
        internal static string Message_FileIntegritySecurityConfirmation
        {
            get { return ResourceManager.GetString("Message_FileIntegritySecurityConfirmation", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The password policy of the device has changed. Change the default password.
        /// </summary>
        internal static string Message_PwdPolicyUpdateMsg
        {
            get { return ResourceManager.GetString("Message_PwdPolicyUpdateMsg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Open only files that come from a trusted source.
        /// </summary>
        internal static string Message_StatementOfAvoidance
        {
            get { return ResourceManager.GetString("Message_StatementOfAvoidance", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to A modified file can lead to an unexpected behaviour of the device.
        /// </summary>
        internal static string Message_StatementOfConsequence
        {
            get { return ResourceManager.GetString("Message_StatementOfConsequence", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to The file is not signed or its signature is not valid.
        /// </summary>
        internal static string Message_StatementOfHazard
        {
            get { return ResourceManager.GetString("Message_StatementOfHazard", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Check the origin of the file before you continue.
        /// </summary>
        internal static string Message_StatementOfUserAction
        {
            get { return ResourceManager.GetString("Message_StatementOfUserAction", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Password policy.
        /// </summary>
        internal static string Message_Title_PwdPolicyUpdateMsg
        {
            get { return ResourceManager.GetString("Message_Title_PwdPolicyUpdateMsg", resourceCulture); }
        }

        /// <summary>
        ///   Looks up a localized string similar to Warning.
        /// </summary>
        internal static string Message_Title_Warning
        {
            get { return ResourceManager.GetString("Message_Title_Warning", resourceCulture); }
        }
    }
}
