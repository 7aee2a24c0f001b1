using ArchitectureLayer.SecureCommunication;
using ArchitectureLayer.Services;
using CommonDtmServices.Properties;
using CommonParameterTemplates;
using RENLAVO.FM;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;
using System;
using System.Collections.Generic;
using System.Threading;
using CommonDtmShared.PleaseWaitDialogBox;
using Tools.CyberSecurity;

namespace CommonDtmServices.SecurityPolicy
{
    /// <summary>
    /// Applies the security on/off choice and the chosen profile to the device, then polls the
    /// device until it confirms the change. Returns a single bool, which is false when the
    /// arguments are missing or of the wrong type.
    /// </summary>
    public class SetSecurityChannelPolicyService : SynchronousService
    {
        private FunctionsManagerBrick _functionManager;
        /// <summary>
        /// Resolved lazily on first use and cached. It stays null if the kernel or elements
        /// provider is null, so callers must tolerate a null manager.
        /// </summary>
        private FunctionsManagerBrick FunctionManager
        {
            get
            {
                if (_functionManager == null)
                {
                    _functionManager = kernel?.ElementsProvider?.GetElement<FunctionsManagerBrick>(
                        kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions");
                }
                return _functionManager;
            }
        }

        private const string ServiceId = "SetSecurityChannelPolicyService";
        private List<CALSecurityPolicyParameters> securityPolicyParametersList;
        private IDeviceBrick ownerDeviceBrick;
        private DeviceBrick deviceBrick;
        protected SystemDeviceBrick systemDeviceBrick;
        private const string GetSecurityChannelPolicy = "GetSecurityChannelPolicy";
        private const string SecureConnectManagerService = "SecureConnectManagerService";
        private const string SetSecurityProfile = "SetSecurityProfile";
        private PleaseDialogBoxManager _pleaseWaitDialogBoxMgr;

        public SetSecurityChannelPolicyService(IServiceOwner serviceOwner) : base(ServiceId, serviceOwner)
        {
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // Resolves the device bricks only on the first call, so kernel must be set by then.
            InitializeMember();
            bool isSuccess = false; //Indicates whether the security policy set
            if (arguments.Length >= 2)
            {
                if (arguments[0] is bool isSecurityOn)
                {
                    if (arguments[1] is List<CALSecurityPolicyParameters> list)
                    {
                        // Starts at Ok so that turning security on skips the warning and goes
                        // straight to the update path.
                        MsgBt? msgBt = MsgBt.MsgB2_Ok;
                        securityPolicyParametersList = list;
                        //  Apply the global security button clicked on security policy dialog
                        if (!isSecurityOn)
                        {
                            MsgConf msgConfiguration = new MsgConf(MsgIco.Msg0_None, MsgStyle.Msg4_Warning, MsgBt.MsgB3_YesNo, Resources.Warning_Title);
                            msgBt = FunctionManager?.DisplayMessageDialogBox(msgConfiguration, new List<string>() { Resources.WARNING_MESSAGE });
                        }
                        // Yes on the warning dialog reports success without touching the device.
                        // No, or a null result from a missing function manager, falls through to
                        // the device update.
                        if (msgBt == MsgBt.MsgB6_Yes) //If the dialog is popped up the YES button is clicked
                        {
                            isSuccess = true;
                        }
                        else
                        {
                            isSuccess = UpdateCurrentSecurityPolicyInDevice(isSecurityOn);
                        }
                    }
                }
            }
            return new object[] { isSuccess };
        }
        /// <summary>
        /// Gets the user response for apply security and update the security policy in device
        /// </summary>
        /// <param name="isSecurityOn">indicates security button is on/off</param>
        /// <returns>true if security policy receives an acknowledgement to enforce security else false</returns>
        private bool UpdateCurrentSecurityPolicyInDevice(bool isSecurityOn)
        {
            bool response = false;  //response is the value received from dialog responsible for applying security policy
            try
            {
                // If security on/off is false, Safety Screen Dialog will pop up
                if (!isSecurityOn)
                {
                    // A return code of 1 is the only answer that lets security be turned off. Any
                    // other code, a null result or an empty result leaves response false.
                    object[] functionResult = FunctionManager.DisplayComplexDialogBoxNoBorder("CALPasswordAccessMgmtSafetyScreenDialog");
                    if (functionResult != null && functionResult.Length > 0)
                    {
                        if (functionResult[0] is int functionReturnCode)
                        {
                            if (functionReturnCode == 1)
                            {
                                // Answer from PA safety screen
                                response = true;
                            }
                        }
                    }
                }
                else  //If security on/off is true, Security Provisioning Panel will pop up
                {
                    response = true;
                }

                // Any exception in the dialog or device steps leaves response at false.
                response = ApplySecurityResponse(isSecurityOn, response);
            }
            catch (Exception)
            {
                response = false;
            }
            return response; //Response indicates the whether the security policy is set in device
        }

        /// <summary>
        /// Does nothing when response is false. Turning security off sends the unsecured profile
        /// and then ends the secure session, and both steps must succeed. Turning it on takes the
        /// profile from the creation panel.
        /// </summary>
        private bool ApplySecurityResponse(bool isSecurityOn, bool response)
        {
            if (response)
            {
                //Application sends unsecured user profile to device
                if (!isSecurityOn)
                {
                    Tools.CyberSecurity.SecurityPolicy unsecuredUser = new Tools.CyberSecurity.SecurityPolicy
                    {
                        ProfileType = ProfileType.UnsecuredUser,
                        IterationCount = 4096
                    };
                    response = ExecuteSetSecurityProfileService(unsecuredUser);
                    if (response)
                    {
                        response = SecureDisconnect();
                    }
                }
                //Security Profile panel is displayed
                else
                {
                    object[] securityProfileResult = FunctionManager?.DisplayComplexDialogBoxNoBorder(
                        "FPUUserProfileCreation", systemDeviceBrick?.IsPS3FDT());
                    if (securityProfileResult != null)
                    {
                        // Only index 0 is read. An empty result array would throw here, and the
                        // caller's catch turns that into false.
                        if (securityProfileResult[0] is Tools.CyberSecurity.SecurityPolicy securityPolicy)
                        {
                            response = ExecuteSetSecurityProfileService(securityPolicy);
                        }
                        else
                        {
                            response = false;
                        }
                    }
                    else
                    {
                        response = false;
                    }
                }
            }

            return response;
        }

        /// <summary>
        /// Executes the service <see cref="SetSecurityProfile"/>
        /// </summary>
        /// <param name="securityPolicy">Password</param>
        /// <returns>true if password updated in model else false</returns>
        private bool ExecuteSetSecurityProfileService(Tools.CyberSecurity.SecurityPolicy securityPolicy)
        {
            bool response = false;

            // The wait dialog stays open across the set call and all of the confirmation polling.
            ShowWaitDialog(true);
            try
            {
                object[] result = deviceBrick?.ProtocolsManager?.ExecuteCommunicationService(SetSecurityProfile, securityPolicy);
                if (result != null && result.Length > 0)
                {
                    if (result[0] is bool data)
                    {
                        response = data;
                    }
                }

                // The set result alone is not trusted. The profile counts as applied only once the
                // device reports it.
                response = UpdateSecurityPolicyToModel(response);
            }
            finally
            {
                ShowWaitDialog(false);
            }
            return response;
        }
        /// <summary>
        /// Updates security policy to model
        /// </summary>
        private bool UpdateSecurityPolicyToModel(bool response)
        {
            // When response is false this still loops through all 20 attempts, about 11 seconds of
            // sleeping, before returning false.
            bool isSecurityProfileSet = IsSecurityProfileSet(response);
            //If profile is set in device, then register the device so that security parameters are read and updated
            if (response && isSecurityProfileSet)
            {
                // Register the device again, so that all parsing happens correctly
                ExecuteSecurityService();
            }
            return isSecurityProfileSet;
        }

        /// <summary>
        /// Validates the security policy set in the device
        /// The sequence to read/verify new set security profile has max. attempts of 20
        /// Note: A delay of 550 milliseconds after each iteration is added to avoid timeout
        /// </summary>
        /// <param name="response">indicates whether set profile is successful</param>
        /// <returns>true if the security profile is validated else false</returns>
        private bool IsSecurityProfileSet(bool response)
        {
            bool isSecurityProfileSet = false;

            // 20 attempts with 550 ms between failures bounds the wait at about 20 × 550 = 11 000
            // ms. This blocks the calling thread.
            int iterationCount = 20;

            do
            {
                isSecurityProfileSet = ValidateIfSecurityProfileIsSet(response);

                if (!isSecurityProfileSet)
                {
                    iterationCount--;
                    Thread.Sleep(550);
                }
            }
            while (!isSecurityProfileSet && iterationCount > 0);
            return isSecurityProfileSet;
        }

        private bool ValidateIfSecurityProfileIsSet(bool isUpdateSecuirtyPolicySuccess)
        {
            bool isSecurityEnabled = false;
            if (isUpdateSecuirtyPolicySuccess)
            {
                object[] result = deviceBrick?.ProtocolsManager?.ExecuteCommunicationService(GetSecurityChannelPolicy);
                if (result != null && result.Length > 0 && result[0] != null)
                {
                    if (result[0] is LoginCredentialInfo.SecurityState securityState)
                    {
                        // Any non-default security state counts as set, so this confirms that
                        // security is active, not which profile is active.
                        isSecurityEnabled = securityState != default(LoginCredentialInfo.SecurityState);
                    }
                }
            }
            return isSecurityEnabled;
        }

        private void ExecuteSecurityService()
        {
            // Skipped when the device does not register UploadSecurityServices, so the model
            // refresh is optional.
            if (deviceBrick != null && deviceBrick.SynchronousServiceExists("UploadSecurityServices"))
            {
                deviceBrick.ExecuteSynchronousDeviceService("UploadSecurityServices", securityPolicyParametersList);
            }
        }

        /// <summary>
        /// Executes the service <see cref="SecureDisconnect"/> of SecureConnectManagerService
        /// </summary>
        /// <returns>True if secure disconnect of session is successful; False otherwise</returns>
        private bool SecureDisconnect()
        {
            bool isSecureConnectSuccess = false;
            // When the manager service is not registered, this returns false and the caller's
            // security-off operation reports failure.
            if (kernel != null && kernel.ServicesManager.SynchronousServiceRegistered(SecureConnectManagerService))
            {
                object[] results = kernel.ServicesManager.ExecuteInternalService(SecureConnectManagerService, "SecureDisconnect");
                if (results != null && results.Length > 0)
                {
                    if (results[0] is bool data)
                    {
                        isSecureConnectSuccess = data;
                    }
                }
            }
            return isSecureConnectSuccess;
        }

        /// <summary>
        /// Both bricks are fetched together but only deviceBrick is checked. If the system device
        /// lookup or cast yields null, it is not retried.
        /// </summary>
        private void InitializeMember()
        {
            if (deviceBrick == null)
            {
                string dtmBrickId = kernel.DomainId + "#DEV#Drive#DeviceModule.DD.Device";
                deviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(dtmBrickId);

                string systemDeviceId = kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
                systemDeviceBrick = kernel.ElementsProvider.GetElement<DeviceBrick>(systemDeviceId) as SystemDeviceBrick;
            }
        }
        /// <summary>
        /// Displays the 'please wait dialog'
        /// </summary>
        /// <param name="show">bool value.</param>
        private void ShowWaitDialog(bool show)
        {
            try
            {
                if (_pleaseWaitDialogBoxMgr == null)
                {
                    // The manager is created once with the system device and reused for both
                    // launch and close.
                    _pleaseWaitDialogBoxMgr = new PleaseDialogBoxManager((DeviceBrick)systemDeviceBrick);
                }
                if (show)
                {
                    _pleaseWaitDialogBoxMgr.LaunchWaitDialogBox();
                }
                else
                {
                    _pleaseWaitDialogBoxMgr.CloseWaitDialogBox();
                }
            }
            catch (Exception)
            {
                //Exception do not have operation
            }
        }
    }
}
