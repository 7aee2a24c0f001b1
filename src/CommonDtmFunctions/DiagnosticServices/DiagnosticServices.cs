/*
 * Opens the service tabs behind a password dialog. A KeyEventArgs argument chooses the path. P
 * requires IsAPMSupported, then either loads the APM SE module for expert-level users or shows a
 * user identification dialog. R adds a check that can refuse standard-level users on a
 * synchronized drive. Without a key, or after R passes, ActivateTabPages runs and may show a
 * registration dialog. The environmentPM and passwordLevel fields are set by
 * CheckServiceSupportForApm and CheckForAPMSE, and IsOnline and IsDeviceRegistered read them
 * later. Virtual hooks let subclasses change support, loading and tab activation.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using CommonDtmFunctions.Properties;
using CommonDtmShared.CommonEnums;
using GUILibraryInterfaces.DialogBox;
using CommonDtmShared.Common;
using CommonDtmShared.PanelBuilder;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmFunctions.DiagnosticServices
{
    public class DiagnosticServices : DisplayCustomTabService
    {
        #region Fields
        private const string FUNCTION_MODEL_ID = "DiagnosticServices";
        private const string SERVICE_ID = "DiagnosticServices";

        /// <summary>
        /// ReadPwtAndPrtFromDrive reads pwtMbAddress first and this address second. Result index 0
        /// is therefore pwt and index 1 is prt.
        /// </summary>
        private const UInt16 prtMbAddress = 3009;
        private const UInt16 pwtMbAddress = 2031;
        private const string cFunctionManagerBrickPath = @"#FunctionModule#FunctionModule.DD.UserFunctions";
        /// <summary>
        /// {0} is filled with the kernel's DomainId by string.Format.
        /// </summary>
        private const string EXTRADATA_PARAMETERMODEL_PATH = "{0}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private const string DeviceStatusPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DeviceStatusPanelBuilder";
        private const string SynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        private const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        /// <summary>
        /// Holds the drive family text compared against the APM family names in IsApmFamily.
        /// </summary>
        private const string DriveFamilyPath = "MDL#Topology|CFG#Drive_Current|PRM#Drive_Identification|ATB#Drive_Family";
        private readonly DeviceBrick deviceBrick;
        private readonly FunctionsManagerBrick functionManager;
        /// <summary>
        /// Taken from the device at construction. It stays null when the owner is null, and the
        /// communication checks then treat the drive as unreachable.
        /// </summary>
        protected RENLAVO.ProtMgr.Architecture.IProtocolsManagerPort protocolsManager;
		/// <summary>
		/// Null until CheckServiceSupportForApm or CheckForAPMSE sets it, and kept across later
		/// executions.
		/// </summary>
		protected ParametersManagerBrick environmentPM;
        private IAttribute passwordLevel;
        #endregion


        #region Public Methods

        public DiagnosticServices(IArchitectureElement serviceOwner)
            : base(serviceOwner)
        {
            deviceBrick = (DeviceBrick)serviceOwner;
            // A null owner leaves functionManager and protocolsManager null.
            if (deviceBrick != null)
            {
                functionManager = deviceBrick.Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(deviceBrick.Kernel.DomainId + cFunctionManagerBrickPath);
                protocolsManager = deviceBrick.ProtocolsManager;
            }
        }

        #endregion

        #region Virtual functions

        /// <summary>
        /// Makes "ServicesTabPage" of "DEV#Drive" visible first, then activates it.
        /// </summary>
        protected virtual void ActivateTabPages()
        {
            this.kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", new object[] { "DEV#Drive", "ServicesTabPage", true });
            this.kernel.ServicesManager.ExecuteInternalService("DeviceView.TabsPanel.ActivateTab", new object[] { "DEV#Drive", "ServicesTabPage" });
        }

        /// <summary>
        /// The base version returns false, so a P key press shows no dialog unless a subclass
        /// overrides this.
        /// </summary>
        protected virtual bool IsAPMSupported()
        {
            return false;
        }
        #endregion
        /// <summary>
        /// Sets the starting status for every call. With a P key, IsAPMSupported replaces it.
        /// </summary>
        protected virtual  bool IsServiceSupported()
        {
            return true;
        }
        

        /// <summary>
        /// DoExecute does not use the returned value.
        /// </summary>
        protected virtual bool LoadAPMSeModule()
        {
            return false;
        }

        #region functionService Functions

        protected override object[] DoExecute(params object[] arguments)
        {
            string errorMessage = "";
            KeyEventArgs keyArgs = null;
            bool status = IsServiceSupported();

            // Only a call with exactly one KeyEventArgs argument chooses the key path; any other
            // arguments are handled like a call with no key.
            if (arguments != null && arguments.Length == 1 && arguments[0] is KeyEventArgs)
            {
                keyArgs = arguments[0] as KeyEventArgs;

                // For P, status comes from IsAPMSupported alone. With the base class, P therefore
                // ends without any dialog.
                if (keyArgs.KeyCode == Keys.P)
                {
                    status = IsAPMSupported();
                }
               
            }
            if (status)
            {
                // errorMessage is always empty here. The key is passed on so the dialog can tell
                // which path was chosen.
                object[] passwordDialogValues = this.functionManager.DisplayComplexDialogBox("DiagnosticServicesPasswordDialogBox", new object[] { errorMessage, keyArgs });

                // passwordDialogValues[0] is cast without any check, so the dialog must always
                // return at least one element holding a DialogBoxResult.
                DialogBoxResult? dialogResult = (DialogBoxResult)passwordDialogValues[0];
                // Every result other than OK, such as cancel, ends the call with { true } and
                // activates nothing.
                if (dialogResult == DialogBoxResult.OK)
                {
                    // userObject[0] decides whether access is granted, and userObject[1] is
                    // checked when it is not. The P path also reads indexes 2 and 3, so the dialog
                    // must supply four elements then.
                    object[] userObject = passwordDialogValues[1] as object[];

                    if (userObject != null && userObject.Length >= 2)
                    {

                        if ((bool)userObject[0])
                        {
                            // For R, status is combined with the APM access check. If that check
                            // fails, the tab activation in the else-if below is skipped.
                            if (keyArgs != null && keyArgs.KeyCode == Keys.R)
                            {
                                status &= CheckServiceSupportForApm();
                            }
                            if (keyArgs != null && keyArgs.KeyCode == Keys.P)
                            {
                                // Expert-level users go straight to the module loader and skip the
                                // identification dialog.
                                if (CheckForAPMSE())
                                {
                                    LoadAPMSeModule();
                                }
                                else
                                {
                                    object[] argsList = null;
                                    // When userObject[3] is true, the text of userObject[2] is
                                    // split on ':'. For "X:Y" this passes "X", "Y" and the flag.
                                    // The text needs at least one ':' for index 1 to exist.
                                    if ((bool)userObject[3])
                                    {
                                        string[] versionDetails = userObject[2]?.ToString().Split(':');
                                        argsList = new object[] { versionDetails[0], versionDetails[1], userObject[3] };
                                    }

                                    // argsList stays null when userObject[3] is false.
                                    object[] identificationDialogValues = this.functionManager.DisplayComplexDialogBoxNoBorder("UserIdentificationDialog", new object[] { errorMessage, keyArgs, argsList });
                                    dialogResult = (DialogBoxResult)identificationDialogValues[0];
                                    if (dialogResult == DialogBoxResult.OK )
                                    {
                                        ActivateSpecificTabPages();
                                    }
                                }
                            }
                            else if (status)
                            {
                                // Reached for calls with no key and for R when the APM check
                                // allowed access. P never reaches this branch.
                                ActivateTabPages();

                                // IsOnline reads environmentPM, which only the R or P checks set.
                                // A call with no key made before any such check sees it as offline
                                // and shows no registration dialog.
                                if (IsOnline() && IsApmFamily() && !IsDeviceRegistered())
                                {
                                    ShowRegistrationStatusDialog("DisplayRegistrationStatusDialog", new object[] { Resource.DriveStatus });
                                }
                            }
                        }
                        else if ((bool)userObject[1])
                        {
                            // Access not granted, but the dialog asked for a password request, so
                            // the request dialog opens instead.
                            this.functionManager.DisplayComplexDialogBox("ServicePasswordRequest", new object[] { errorMessage, keyArgs });
                        }
                    }
                }
            }
            // Always { true }, whatever path was taken or refused.
            return new object[] { true };
        }

        private bool IsDeviceRegistered()
        {
            // A null environmentPM or an empty status counts as not registered.
            ParametersManager.Valorizations.Attributes.IAttribute deviceStatusAttr = environmentPM?.parameterManagerPort.GetAttribute(DeviceStatusPath);

            if (deviceStatusAttr == null || string.IsNullOrEmpty(deviceStatusAttr.AsString()))
                return false;
            // Enum.Parse throws if the stored text is not a DeviceStatusDrive name.
            DeviceStatusDrive status = (DeviceStatusDrive)Enum.Parse(typeof(DeviceStatusDrive), deviceStatusAttr.AsString());
            // Four of the status values count as registered. NoReference and Configured, among
            // others, do not.
            return status == DeviceStatusDrive.StArchived || status == DeviceStatusDrive.StReference || status == DeviceStatusDrive.StToApply || status == DeviceStatusDrive.StNotApplied;
        }
        private bool IsOnline()
        {
            bool online = false;

            // A null environmentPM, a missing attribute or a value other than "YES" all mean
            // offline.
            IAttribute syncAttr = environmentPM?.GetElement(SynchronizedPath) as IAttribute;

            if (syncAttr != null)
                online = syncAttr.AsString() == "YES";

            return online;
        }

        private bool IsApmFamily()
        {
            bool apmFamily = false;

            // Looks up the system device again on every call. A missing device or attribute gives
            // false.
            IAttribute deviceFamily = (this.kernel.ElementsProvider.GetElement<SystemDeviceBrick>(this.kernel.DomainId + SystemDevicePath) as SystemDeviceBrick)?.ParametersManager.GetAttribute(DriveFamilyPath);
            if (deviceFamily != null)
            {
                // Only these three exact family names count as APM.
                if (deviceFamily.AsString().Equals("APMStandard") || deviceFamily.AsString().Equals("APMLowHarmonic") || deviceFamily.AsString().Equals("APMLStandard"))
                {
                    apmFamily = true;
                }
            }

            return apmFamily;
        }

        /// <summary>
        /// Returns null without showing anything when dialogId is not a string.
        /// </summary>
        protected object ShowRegistrationStatusDialog(object dialogId, params object[] userData)
        {
            string dialog = dialogId as string;
            if (dialog == null)
                return null;
            return (object[])functionManager.DisplayComplexDialogBoxNoBorder(dialog, userData);
        }

        private bool CheckServiceSupportForApm()
        {
            // Refreshes environmentPM each time, so later IsOnline and IsDeviceRegistered calls
            // see the current instance.
            environmentPM = GetEnvironmentPm();
            if (environmentPM != null)
            {
                IAttribute syncAttr = (IAttribute)environmentPM.GetElement(SynchronizedPath);
                // Restrictions apply only when the protocol is not in timeout and the drive is
                // synchronized. In every other case access is allowed.
                if (protocolsManager != null && !protocolsManager.IsInTimeout() && syncAttr != null && syncAttr.AsString() == "YES")
                {

                    DriveTransportServices.DriveTransportTypes.ReadParamResult[] readResult = ReadPwtAndPrtFromDrive();
                    // If the read fails, pwt keeps -1 and the restriction applies only if
                    // APMFamily defines that value.
                    int prt = 2048;
                    int pwt = -1;

                    if (readResult != null && readResult.Length > 1)
                    {
                        // A failed TryParse sets its out value to 0, so a non-numeric pwt becomes
                        // 0, not -1.
                        int.TryParse(readResult[0].value.ToString(), out pwt);
                        int.TryParse(readResult[1].value.ToString(), out prt);
                    }
                    // Only a pwt that matches an APMFamily value goes on to the password level
                    // check.
                    if (Enum.IsDefined(typeof(APMFamily), pwt))
                    {
                        passwordLevel = environmentPM.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ServicePasswordLevel|ATB#ServiceExpertLevel") as IAttribute;
                        // Only the standard password level is restricted; other levels pass.
                        if (passwordLevel != null && !string.IsNullOrEmpty(passwordLevel.AsString()) && passwordLevel.AsString().Equals("LvStandard"))
                        {
                            IAttribute deviceStatus = environmentPM.parameterManagerPort.GetAttribute(DeviceStatusPath);
                            if (deviceStatus != null && !string.IsNullOrEmpty(deviceStatus.AsString()))
                            {
                                // Enum.Parse throws on an unknown name, and nothing in this method
                                // catches it.
                                DeviceStatusDrive status = (DeviceStatusDrive)Enum.Parse(typeof(DeviceStatusDrive), deviceStatus.AsString());
                                // For a standard-level user whose device status is NoReference or
                                // Configured, it shows "access denied" and returns false, which
                                // blocks the R path.
                                if (status == DeviceStatusDrive.StNoReference || status == DeviceStatusDrive.StConfigured)
                                {
                                    MsgConf settings = new MsgConf(MsgIco.ICO_QUESTION, MsgStyle.BT_OK, MsgBt.BT_OK, Resource.AccessDenied);
                                    functionManager.DisplayMessageDialogBox(settings, new List<string> { Resource.ServiceTabInaccessible });
                                    return false;
                                }
                            }
                        }
                    }
                }
            }
            return true;
        }

        /// <summary>
        /// Builds the same path that CheckForAPMSE builds inline. Any null on the way gives null.
        /// </summary>
        private ParametersManagerBrick GetEnvironmentPm()
        {
            return kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(string.Format(EXTRADATA_PARAMETERMODEL_PATH, kernel?.DomainId));
        }

        private bool CheckForAPMSE()
        {
            // Also stores environmentPM, so a P call leaves it set for later executions.
            environmentPM = kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(string.Format(EXTRADATA_PARAMETERMODEL_PATH, kernel?.DomainId));
            if (environmentPM != null)
            {
                passwordLevel = environmentPM.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ServicePasswordLevel|ATB#ServiceExpertLevel") as IAttribute;
                if (passwordLevel != null && !string.IsNullOrEmpty(passwordLevel.AsString()))
                {
                    // Compares against the enum member's name text, so only the exact level name
                    // qualifies.
                    if (passwordLevel.AsString().Equals(CommonDtmShared.Services.CommParameterEnums.PasswordLevel.LvExpertority.ToString()))
                    {
                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Reads both addresses in one request. The array is returned only when the reply has
        /// exactly two elements and the first is the bool true. Otherwise, including when in
        /// timeout, it returns null.
        /// </summary>
        public DriveTransportServices.DriveTransportTypes.ReadParamResult[] ReadPwtAndPrtFromDrive()
        {
            if (protocolsManager != null && !protocolsManager.IsInTimeout())
            {
                object[] returnValue = deviceBrick
                    .ProtocolsManager.ExecuteCommunicationService
                    ("ReadParamsNonCons", pwtMbAddress, prtMbAddress);
                if (returnValue != null && returnValue.Length == 2 && returnValue[0] is bool && (bool)returnValue[0])
                {
                    // The as-cast gives null if the second element is not a ReadParamResult array.
                    return returnValue[1] as DriveTransportServices.DriveTransportTypes.ReadParamResult[];
                }
            }
            return null;
        }
        #endregion

        // Activate specified tab pages on request
        protected virtual void ActivateSpecificTabPages()
        {

        }

    }
}
