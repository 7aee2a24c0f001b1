using System;
using ArchitectureLayer;
using ArchitectureLayer.SecureCommunication;
using RENLAVO.SysDev.Architecture;
using GUILibraryInterfaces.UIPresenter;
using KernelInterfaces.Techno;
using ParametersManager;
using ParametersManager.Valorizations.Attributes;
using Tools.CyberSecurity;
using UIMessagesLibrary.UISpecificMessages;

namespace SecureCommunicationPresenter.Dialogs
{
    /// <summary>
    /// Business presenter for login dialog
    /// </summary>
    public class CALDialogGenericBusinessPresenter : PSDialogBoxGenericPresenter
    {
        #region Constants

        /// <summary>
        /// Composite key in the MDL#...|CFG#...|ATB#... form, read from the device's extra-data
        /// parameters manager to find the logo bitmap path.
        /// </summary>
        private const string BitmapPath = "MDL#LocalizableDatas|CFG#DeviceView.IdentificationPanel|ATB#identificationPanel.deviceLogo.bitmapPath";

        #endregion
        #region Public Methods

        /// <summary>
        /// Initializes the Presenter.
        /// </summary>
        /// <returns><c>True</c> if initialization suceeds; otherwise, returns <c>false</c>.</returns>
        public override bool InitializePresenter(string pnlId)
        {
            // Get module instance
            if (kernel?.ElementsProvider != null)
                SystemDevice = kernel.ElementsProvider.GetElement<DeviceBrick>(kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") as SystemDeviceBrick;
            // SystemDevice stays null when the kernel or its elements provider is absent, so every
            // later use of it must tolerate null.
            return base.InitializePresenter(pnlId);
        }

        public SystemDeviceBrick SystemDevice { get; private set; }


        /// <summary>
        /// Get the information of the default LoginCredentialInfo in LoginCredentialInfoCollection
        /// </summary>
        /// <returns>LoginCredentialInfo instance default</returns>
        protected LoginCredentialInfo GetLoginCredentialInfo()
        {
            // The credential collection is shared through the elements provider under
            // "CALLoginCredentials", so every CAL dialog presenter reads and writes the same
            // instance.
            if (kernel?.ElementsProvider != null && kernel.ElementsProvider.ContainsElement("CALLoginCredentials"))
                return kernel.ElementsProvider.GetElement<LoginCredentialInfoCollection>("CALLoginCredentials").GetLoginCredentialInfo();
            // On first use an empty collection is created and registered so later calls find it;
            // without a kernel it is local and any change to it is lost after the call.
            LoginCredentialInfoCollection credentials = new LoginCredentialInfoCollection();
            kernel?.ElementsProvider?.RegisterElement("CALLoginCredentials", credentials);
            return credentials.GetLoginCredentialInfo();
        }

        /// <summary>
        /// Get the information of the LoginCredentialInfo with given slot id in LoginCredentialInfoCollection
        /// </summary>
        /// <param name="slotId">SlotId of the provided LoginCredentialInformation</param>
        /// <returns>LoginCredentialInfo instance</returns>
        protected LoginCredentialInfo GetLoginCredentialInfo(SlotId slotId)
        {
            // Same shared-collection lookup as the default overload, but selects the entry for the
            // given slot.
            if (kernel?.ElementsProvider != null && kernel.ElementsProvider.ContainsElement("CALLoginCredentials"))
                return kernel.ElementsProvider.GetElement<LoginCredentialInfoCollection>("CALLoginCredentials").GetLoginCredentialInfo(slotId);
            LoginCredentialInfoCollection credentials = new LoginCredentialInfoCollection();
            kernel?.ElementsProvider?.RegisterElement("CALLoginCredentials", credentials);
            return credentials.GetLoginCredentialInfo(slotId);
        }

        /// <summary>
        /// treats the extended request data to Launch externally - specific Message
        /// </summary>
        /// <param name="request">All Extended UiRequestMessage</param>
        public override UiResponseMessage TreatCurrentExternalRequest(UiRequestMessage request)
        {
            // Requests other than get or set info fall through and return null.
            UiResponseMessage result = null;
            switch (request)
            {
                // Request for getting Information
                case GetInfoRqst getInfoRequest: result = GetInfoValue(getInfoRequest); break;

                // Request for setting Information
                case SetInfoRqst setInfoRequest: result = SetInfoValue(setInfoRequest); break;
            }
            return result;
        }

        #endregion
        #region Private Methods

        /// <summary>
        /// Gets the info value as asked by the parent module, virtual for extensibility
        /// </summary>
        /// <param name="getInfoRequest">Information Id</param>
        /// <returns>Object Info value</returns>
        protected virtual UiResponseMessage GetInfoValue(GetInfoRqst getInfoRequest)
        {
            GetInfoRsp responseInfo = new GetInfoRsp(panelId);
            // Unknown or null InfoId still yields a GetInfoRsp, with Value and InfoId left unset.
            switch (getInfoRequest?.InfoId)
            {
                case "GetDriveImagePath":
                    responseInfo.Value = GetDriveImage();
                    responseInfo.InfoId = getInfoRequest.InfoId;
                    break;
                case "GetLoginCredentialInfo":
                    // A null or missing first argument selects the default credential entry;
                    // otherwise the argument array's first item must be a SlotId, or the cast
                    // throws.
                    var loginCredentialInfo = getInfoRequest.arguments?[0] == null ? GetLoginCredentialInfo() : GetLoginCredentialInfo((SlotId)((object[])getInfoRequest.arguments)[0]);
                    // Copies fields into a GUI-side CredentialInformation, so the dialog edits a
                    // separate object rather than the stored credential.
                    responseInfo.Value = loginCredentialInfo == null ? null : new GUILibraryInterfaces.Common.CredentialInformation() { UserName = loginCredentialInfo.LoginId, Password = loginCredentialInfo.Password, ErrorInfo = loginCredentialInfo.ErrorDescription};
                    responseInfo.InfoId = getInfoRequest.InfoId;
                    break;
                case "IsPS3FDT":
                    // Null when SystemDevice could not be resolved during initialization.
                    responseInfo.Value = SystemDevice?.IsPS3FDT();
                    responseInfo.InfoId = getInfoRequest.InfoId;
                    break;
            }
            return responseInfo; 
        }

        /// <summary>
        /// Allow to send info to the presenter , virtual for extensibility
        /// </summary>
        /// <param name="setInfoRequest">Information Id</param>
        /// <returns>SetInfoRspe</returns>
        protected virtual UiResponseMessage SetInfoValue(SetInfoRqst setInfoRequest)
        {
            // No action per default
            return null;
        }

        /// <summary>
        /// Returns an absolute path to the logo bitmap, or an empty string when the device, its
        /// parameters manager or the attribute value is missing.
        /// </summary>
        private string GetDriveImage()
        {
            if (SystemDevice?.ExtraDataParametersManager != null)
            {
                IAttribute attribute = SystemDevice.ExtraDataParametersManager.GetAttribute(BitmapPath);

                // AsString is checked before use so that an empty attribute never resolves to the
                // bin folder itself.
                if (!string.IsNullOrEmpty(attribute?.AsString()))
                    return kernel?.GetFullAbsoluteBinPath(attribute.AsString());
            }

            return string.Empty;
        }
        #endregion

    }
}
