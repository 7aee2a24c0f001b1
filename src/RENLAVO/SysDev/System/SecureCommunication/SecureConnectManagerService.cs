/*
 * Runs the connect, login, policy and disconnect steps of a secured link to a device, choosing the
 * step from a string subcommand passed to DoExecute. Most steps send a named request through the
 * owner's ProtocolsManager and unwrap the first element of the reply. The full sequence runs in
 * this order: the first-activation dialog, the channel list refresh, the secure-connection check,
 * the handshake, the connection policy check and an optional login. ManageLogoutDisconnect undoes
 * these steps in reverse. The fields handshakeDone, logoutRequired and _firstSecureConnectionRetry
 * carry session state between calls. The kernel elements "CALLoginCredentials" and
 * "CalCryptographicInfo" hold the per-slot credential data and the cryptographic data that later
 * calls read.
 */
using ArchitectureLayer.Architecture.ElementsProvider;
using ArchitectureLayer.SecureCommunication;
using ArchitectureLayer.Services;
using CyberSecurityCodeSignVerifier;
using DD.CertificateManager.PersistenceManagement;
using RENLAVO.SysDev.Architecture;
using System;
using System.Collections.Generic;
using System.Linq;
using Tools.CyberSecurity;

namespace RENLAVO.SysDev.System.SecureCommunication
{
    /// <summary>
    /// Keeps session flags in instance fields, so one instance must serve every call of a session
    /// for logout and retry to see what connect and login did earlier.
    /// </summary>
    public class SecureConnectManagerService : SynchronousService
    {
        /// <summary>
        /// Set by an `as` cast, so it is null when the owner does not implement IDeviceBrick. Most
        /// methods use it without a null check, which requires the owner to implement that
        /// interface.
        /// </summary>
        private IDeviceBrick ownerDeviceBrick;
        private const string _ServiceID = "SecureConnectManagerService";
        /// <summary>
        /// Set to true only by a DoLogin that returns true. It is cleared when a full sequence
        /// starts and when a PasswordLogout gets a reply. ManageLogoutDisconnect sends
        /// PasswordLogout only while this flag is true.
        /// </summary>
        private bool logoutRequired;
        /// <summary>
        /// Set to true after a TryHandshake or TryRecallHandshake reply of true. DoNamaste clears
        /// it before trying, and a RecordGoodbye reply also clears it. It decides whether
        /// InitiateSecureConnection repeats the handshake and whether a disconnect sends
        /// RecordGoodbye.
        /// </summary>
        private bool handshakeDone;
        /// <summary>
        /// Equals uint.MaxValue. It is sent as the channel id whenever the requested slot has no
        /// LoginCredentialInfo.
        /// </summary>
        private const uint DefaultChannelId = 0xFFFFFFFF;
        /// <summary>
        /// The same owner cast to the concrete type. It is null for other owner types, and some
        /// paths check for that before using it.
        /// </summary>
        private SystemDeviceBrick _systemDevice;

        public SecureConnectManagerService(IServiceOwner serviceOwner)
        : base(_ServiceID, serviceOwner)
        {
            _systemDevice = serviceOwner as SystemDeviceBrick;
            ownerDeviceBrick = serviceOwner as IDeviceBrick;
        }

        /// <summary>
        /// Starts true. CheckForUserAuthentication sets it to false on a refused connection and
        /// sets it to the login result after a login. Only a SecureDisconnect sets it back to true,
        /// so after a refusal DoRetryConnectLogin returns false at once until a disconnect happens.
        /// </summary>
        private bool _firstSecureConnectionRetry = true;

        /// <summary>
        /// arguments[0] names the subcommand and later elements carry its parameters. Most results
        /// come back wrapped as a one-element array. The policy and banner calls return the
        /// protocol reply array as it is. The result is null for an unknown subcommand, missing
        /// parameters or any exception.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] returnValue = null;

            // returnValue is assigned only after a call returns, so an exception from any step,
            // including an unboxing cast of a bad argument, leaves it null.
            try
            {
                //Code Sign verification at imported DLL
                CyberSecurityCodeSignVerifier.CyberSecuritySignVerifier codeSignVerifier = new CyberSecuritySignVerifier();
                ExpectedSigner expSigner = new ExpectedSigner() { CN = @"EXAMPLE VENDOR CORP."", O=""EXAMPLE VENDOR CORP."", L=Springfield, S=Example State, C=US" };

                // Runs on every call before any dispatch. If it throws, the catch blocks below
                // swallow the exception, no subcommand runs and null is returned.
                codeSignVerifier.VerifyImportedDll("ATV_Protocol_Security.dll", expSigner);

                // When there are no arguments at all, control goes to the else branch and the full
                // connect-and-login sequence runs. A non-string or empty first argument returns
                // null.
                if ((arguments != null) && (arguments.Length != 0))
                {
                    if (arguments[0] is string)
                    {
                        string subcommand = arguments[0] as string;

                        if (!string.IsNullOrEmpty(subcommand))
                        {
                            // The default slot for the slot-based calls. An optional trailing
                            // argument replaces it.
                            SlotId slotId = SlotId.Background;
                            switch (subcommand)
                            {
                                case "CheckSecureConnectionRequired":
                                    returnValue = new object[] { CheckSecureConnectionRequired() };
                                    break;

                                case "JustConnect":
                                    // Runs the handshake only, with no dialog, policy check or
                                    // login.
                                    returnValue = new object[] { DoNamaste() };
                                    break;

                                case "LoginRequired":
                                    returnValue = new object[] { CheckLoginRequired() };
                                    break;

                                case "ConnectionAllowed":
                                    returnValue = new object[] { CheckConnectionAllowed() };
                                    break;

                                case "ManageLoginSequence":
                                    // Runs the login service directly, without a handshake or
                                    // policy check. A true result still marks the session for a
                                    // later PasswordLogout.
                                    returnValue = new object[] { DoLogin() };
                                    break;

                                case "FullLogin":
                                    returnValue = new object[] { CompleteConnectLoginSequence() };
                                    break;

                                case "RetryConnectLogin":
                                    returnValue = new object[] { DoRetryConnectLogin() };
                                    break;

                                case "SecureDisconnect":
                                    returnValue = new object[] { ManageLogoutDisconnect() };
                                    // Resets the retry flag whatever the logout returned, so the
                                    // next retry can try again.
                                    _firstSecureConnectionRetry = true;
                                    break;

                                case "IsCALSupportedInDrive":
                                    returnValue = new object[] { CheckSecuritySupported() };
                                    break;

                                case "SetSecureChannelPolicy":
                                    // Expects a bool at index 1 and an optional SlotId at index 2.
                                    // The casts unbox, so a wrong type throws and the call returns
                                    // null. With only the subcommand, nothing runs and null is
                                    // returned.
                                    if (arguments.Length > 1)
                                    {
                                        bool isSecurityEnabled = (bool)arguments[1];
                                        if (arguments.Length > 2)
                                        {
                                            slotId = (SlotId)arguments[2];
                                        }
                                        returnValue = new object[] { SetSecureChannelPolicy(isSecurityEnabled, slotId) };
                                    }
                                    break;

                                case "SetSecureUserPolicy":
                                    if (arguments.Length > 1)
                                    {
                                        // Uses an `as` cast, so an argument of the wrong type is
                                        // passed on as null rather than throwing.
                                        CredentialRules credentialRules = arguments[1] as CredentialRules;
                                        if (arguments.Length > 2)
                                        {
                                            slotId = (SlotId)arguments[2];
                                        }
                                        returnValue = new object[] { SetSecureUserPolicy(credentialRules, slotId) };
                                    }
                                    break;

                                case "GetAllChannelUid":
                                    returnValue = new object[] { GetAllChannelUid() };
                                    break;

                                case "GetSecureUserPolicy":
                                    if (arguments.Length > 1)
                                    {
                                        // These getters take the slot at index 1, while the
                                        // setters above take it at index 2.
                                        slotId = (SlotId)arguments[1];
                                    }
                                    returnValue = new object[] { GetSecureUserPolicy(slotId) };
                                    break;

                                case "GetSecureChannelPolicy":
                                    if (arguments.Length > 1)
                                    {
                                        slotId = (SlotId)arguments[1];
                                    }
                                    returnValue = new object[] { GetSecureChannelPolicy(slotId) };
                                    break;

                                case "SetSecurityProfile":
                                    if (arguments.Length >= 1)
                                    {
                                        // A null or non-SecurityPolicy argument skips the call and
                                        // returns null.
                                        var securityPolicy = arguments[1] as SecurityPolicy;

                                        if (securityPolicy != null)
                                        {
                                            returnValue = new object[] { SetSecurityProfile(securityPolicy) };
                                        }
                                    }
                                    break;

                                case "GetSecurityUserPolicy":
                                    if (arguments.Length > 1)
                                    {
                                        CredentialRules credentialRules = arguments[1] as CredentialRules;
                                        if (arguments.Length > 2)
                                        {
                                            slotId = (SlotId)arguments[2];
                                        }
                                        returnValue = new object[] { GetSecurityUserPolicy(credentialRules, slotId) };
                                    }
                                    break;

                                case "GetBruteForcePolicy":
                                    if (arguments.Length >= 2)
                                    {
                                        uint channelId;
                                        var channelIdArg = arguments[1];
                                        // The channel id must be a boxed uint. For example, a
                                        // boxed int 5 fails the `is uint` test and returns null,
                                        // while 5u is passed on. The reply array is returned
                                        // unwrapped.
                                        if (channelIdArg is uint)
                                        {
                                            channelId = (uint)channelIdArg;
                                            returnValue = GetBruteForcePolicy(channelId);
                                        }
                                    }
                                    break;

                                case "GetSessionTimeoutPolicy":
                                    if (arguments.Length >= 2)
                                    {
                                        uint channelId;
                                        var channelIdArg = arguments[1];
                                        if (channelIdArg is uint)
                                        {
                                            channelId = (uint)channelIdArg;
                                            returnValue = GetSessionTimeoutPolicy(channelId);
                                        }
                                    }
                                    break;

                                case "SetBruteForcePolicy":
                                    if (arguments.Length >= 2)
                                    {
                                        var bruteForcePolicy = arguments[1];
                                        if (bruteForcePolicy != null)
                                        {
                                            // The policy object goes to the protocol layer without
                                            // any type check.
                                            returnValue = SetBruteForcePolicy(bruteForcePolicy);
                                        }
                                    }
                                    break;
                                case "SetSessionTimeoutPolicy":
                                    if (arguments.Length >= 2)
                                    {
                                        var sessionTimeoutPolicy = arguments[1];
                                        if (sessionTimeoutPolicy != null)
                                        {
                                            returnValue = SetSessionTimeoutPolicy(sessionTimeoutPolicy);
                                        }
                                    }
                                    break;
                                case "GetContentOfHeaderForBannerPolicy":
                                    // These getters need only the subcommand. Its non-empty check
                                    // has already passed, so the banner request always runs.
                                    if (arguments.Length >= 1 && arguments[0] != null)
                                    {
                                        returnValue = GetContentOfHeaderForBannerPolicy();
                                    }
                                    break;
                                case "GetContentOfBodyForBannerPolicy":
                                    if (arguments.Length >= 1 && arguments[0] != null)
                                    {
                                        returnValue = GetContentOfBodyForBannerPolicy();
                                    }
                                    break;

                                case "SetContentOfHeaderForBannerPolicy":
                                    if (arguments.Length >= 1)
                                    {
                                        // The model is read from index 1. A wrong type or null
                                        // skips the call and returns null.
                                        var serviceDataModel = arguments[1] as SystemUseNotificationDataModel;
                                        if (serviceDataModel != null)
                                        {
                                            returnValue = SetContentOfHeaderForBannerPolicy(serviceDataModel);
                                        }
                                    }
                                    break;

                                case "SetContentOfBodyForBannerPolicy":
                                    if (arguments.Length >= 1)
                                    {
                                        var serviceDataModel = arguments[1] as SystemUseNotificationDataModel;
                                        if (serviceDataModel != null)
                                        {
                                            returnValue = SetContentOfBodyForBannerPolicy(serviceDataModel);
                                        }
                                    }
                                    break;



                                // An unrecognised subcommand leaves returnValue null.
                                default:
                                    break;
                            }
                        }
                    }
                }
                else
                {
                    returnValue = new object[] { CompleteConnectLoginSequence() };
                }
            }
            catch (global::System.Security.SecurityException)
            {
            }
            catch (Exception)
            {
            }

            return returnValue;

        }

        /// <summary>
        /// Returns the channel list only when the reply has exactly one element. Otherwise it
        /// returns null and leaves the attribute alone. As a side effect it sets the
        /// IsCalOptionCardSupportsCal attribute to whether any channel has a SlotId other than "1".
        /// For example, slots "1" and "3" give true, slot "1" alone gives false, and a reply whose
        /// element is not a List&lt;ChannelDetails&gt; gives null and false.
        /// </summary>
        private List<ChannelDetails> GetAllChannelUid()
        {
            List<ChannelDetails> channels = null;
            object[] returnObjects = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetAllChannelsUID", new object[] { });
            if ((returnObjects != null) && (returnObjects != null) && (returnObjects.Length == 1))
            {
                channels = returnObjects[0] as List<ChannelDetails>;

                var setSdOption = ownerDeviceBrick?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#CalAttributes|ATB#IsCalOptionCardSupportsCal");
                var isCalCardPresent = channels != null && channels.Any(x => x.SlotId != "1");
                // The attribute may be missing from the parameters manager, in which case the ?.
                // operator skips the update.
                setSdOption?.ChangeFrom(this, isCalCardPresent, true);
            }
            return channels;
        }


        /// <summary>
        /// Uses the slot's own channel id when credential info exists, and DefaultChannelId
        /// otherwise. The reply is read only when credential info exists, so a slot without it
        /// returns false whatever the device answers. On success the rules are cached on the
        /// credential info.
        /// </summary>
        private bool SetSecureUserPolicy(CredentialRules credentialRules, SlotId slotId)
        {
            bool setSecureUserPolicyResult = false;
            uint channelId = DefaultChannelId;
            LoginCredentialInfo loginCredentialInfo = GetLoginCredentialInfo(slotId);
            if (loginCredentialInfo != null)
            {
                channelId = loginCredentialInfo.ChannelInfo.ChannelId;
            }

            object[] returnObjects = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("SetSecurityUserPolicy", new object[] { credentialRules, channelId });
            if (returnObjects != null && returnObjects.Length != 0 && loginCredentialInfo != null)
            {
                // This unboxing cast throws on a non-bool reply, and DoExecute catches the
                // exception.
                setSecureUserPolicyResult = (bool)returnObjects[0];
                if (setSecureUserPolicyResult)
                {
                    loginCredentialInfo.LoginCredentialRules = credentialRules;
                }
            }

            return setSecureUserPolicyResult;
        }

        /// <summary>
        /// Unlike SetSecureUserPolicy, this reads the reply even without credential info. Only the
        /// local SecurityEnabled cache depends on that info existing.
        /// </summary>
        private bool SetSecureChannelPolicy(bool isSecurityEnabled, SlotId slotId)
        {
            uint channelId = DefaultChannelId;
            LoginCredentialInfo loginCredentialInfo = GetLoginCredentialInfo(slotId);
            if (loginCredentialInfo != null)
            {
                channelId = loginCredentialInfo.ChannelInfo.ChannelId;
            }

            bool setSecureUserPolicyResult = false;
            object[] returnObjects = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("SetSecurityChannelPolicy", new object[] { isSecurityEnabled, channelId });
            if (returnObjects != null && returnObjects.Length != 0)
            {
                setSecureUserPolicyResult = (bool)returnObjects[0];
                if (setSecureUserPolicyResult && loginCredentialInfo != null)
                {
                    loginCredentialInfo.SecurityEnabled = isSecurityEnabled ? LoginCredentialInfo.SecurityState.Enabled : LoginCredentialInfo.SecurityState.Disabled;
                }
            }

            return setSecureUserPolicyResult;
        }

        /// <summary>
        /// Works in three steps in this order: a password logout if a login is active, a goodbye if
        /// a handshake is active, then removal of the crypto info. It returns true when none of
        /// these apply or when the kernel is missing. When both replies arrive, the goodbye result
        /// overwrites the logout result.
        /// </summary>
        protected virtual bool ManageLogoutDisconnect()
        {
            bool logoutResult = true; // return true if no connection present
            if (kernel?.ElementsProvider != null)
            {
                // Always uses the Background slot, whatever slot the connect used.
                LoginCredentialInfo loginCredentialInfo = (kernel.ElementsProvider.GetElement("CALLoginCredentials") as LoginCredentialInfoCollection)?.GetLoginCredentialInfo(SlotId.Background);
                if (logoutRequired && loginCredentialInfo != null && loginCredentialInfo.HasValidCredentials())
                {
                    object[] logoutReturnObjects = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("PasswordLogout", new object[] { loginCredentialInfo.LoginId, loginCredentialInfo.ChannelInfo.ChannelId });
                    if (logoutReturnObjects != null && logoutReturnObjects.Length != 0)
                    {
                        logoutResult = (bool)logoutReturnObjects[0];
                        // The flag is cleared only when a reply arrived. With no reply it stays
                        // set and the next disconnect sends PasswordLogout again.
                        logoutRequired = false;
                    }
                }
                if (handshakeDone)
                {
                    // With no reply, handshakeDone stays true and none of the cleanup below runs.
                    object[] handshakeReturnObjects = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("RecordGoodbye", new object[] { });
                    if ((handshakeReturnObjects != null) && (handshakeReturnObjects.Length != 0))
                    {
                        logoutResult = (bool)handshakeReturnObjects[0];
                        if (ownerDeviceBrick.SynchronousServiceExists("UpdateHandshakeAttribute"))
                        {
                            ownerDeviceBrick.ExecuteSynchronousDeviceService("UpdateHandshakeAttribute", new object[] { false });
                        }
                        // The goodbye clears the stored password along with the handshake flag, so
                        // the next login must collect credentials again.
                        loginCredentialInfo?.ResetPassword();
                        handshakeDone = false;

                        var setSdOption = ownerDeviceBrick?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#CalAttributes|ATB#IsCalOptionCardSupportsCal");
                        // Sets the option-card attribute back to true after a goodbye, whatever
                        // the channel list showed. GetAllChannelUid recomputes it on the next
                        // connect.
                        setSdOption?.ChangeFrom(this, true, true);
                    }
                }
                if (kernel.ElementsProvider.ContainsElement("CalCryptographicInfo"))
                {
                    // Removing the element makes the next DoNamaste or DoRecallNamaste build fresh
                    // cipher and certificate data.
                    kernel.ElementsProvider.UnregisterElement("CalCryptographicInfo");
                }
            }

            return logoutResult;
        }

        /// <summary>
        /// Returns false at once after a refusal, and returns true without connecting when no
        /// secure connection is required. Otherwise it first tries the recall handshake. Only when
        /// that fails does it run the full sequence, passing true because the secure check has just
        /// passed. A successful recall returns true without a policy check or login.
        /// </summary>
        private bool DoRetryConnectLogin()
        {
            bool retryResult = _firstSecureConnectionRetry;
            if (retryResult && CheckSecureConnectionRequired())
            {
                retryResult = DoRecallNamaste();
                if (!retryResult)
                {
                    global::System.Diagnostics.Trace.WriteLine("RGB:: SecureConnectManagerService: Recall failed, going to try CompleteLogin. This is not a good situation");
                    retryResult = CompleteConnectLoginSequence(true);
                }
            }
            return retryResult;
        }

        /// <summary>
        /// Returns true without connecting when no secure connection is required. It returns false
        /// when the dialog is declined or the channel query left the "noConnection" error code.
        /// Otherwise the result of InitiateSecureConnection is returned. The skipSecureConnectCheck
        /// argument lets DoRetryConnectLogin avoid querying support twice.
        /// </summary>
        protected virtual bool CompleteConnectLoginSequence(bool skipSecureConnectCheck = false)
        {
            bool connectionLoginSequenceResult = true;
            // A login from an earlier session must not trigger a logout for this one, so the flag
            // is cleared before anything runs.
            logoutRequired = false;

            if (DisplayFirstActivationSafetyDialog())
            {
                // This must run before the handshake and login, because it registers
                // "CALLoginCredentials" and fills the per-slot channel data that
                // GetLoginCredentialInfo and ManageLogoutDisconnect read.
                UpdateChannelInfo(GetAllChannelUid());

                if (_systemDevice!=null && _systemDevice.protocolsManager.GetLastErrorCode().Equals("noConnection"))
                {
                    connectionLoginSequenceResult = false;
                }
                else if (skipSecureConnectCheck || CheckSecureConnectionRequired())
                {
                    connectionLoginSequenceResult = InitiateSecureConnection();
                }
            }
            else
            {
                connectionLoginSequenceResult = false;
            }

            return connectionLoginSequenceResult;
        }

        /// <summary>
        /// Returns true without showing anything when the attribute is missing or already true. The
        /// dialog records itself as shown only on an answer of 1 in the first element. Any other
        /// answer, or a null answer array, returns false and leaves the attribute false, so the
        /// dialog appears again on the next attempt.
        /// </summary>
        private bool DisplayFirstActivationSafetyDialog()
        {
            bool dialogResult = true;
            var isFirstActivationWarningDialogShown = ownerDeviceBrick?.ExtraDataParametersManager?.GetAttribute("MDL#Environment|CFG#WarningStates|ATB#IsFirstActivationWarningDialogShown");

            if (isFirstActivationWarningDialogShown != null && !isFirstActivationWarningDialogShown.AsBoolean())
            {
                var systemUseNotificationDataModel = GetCustomBannerUserData();
                // The base GetCustomBannerUserData returns null, so the dialog gets a null model
                // unless a subclass overrides it.
                var answers = _systemDevice.functionManager.DisplayComplexDialogBoxNoBorder("SafetyPopup.FirstActivationDangerScreen", new object[] { systemUseNotificationDataModel });

                // The answer is unboxed to int, so a non-int first element throws and DoExecute
                // catches it.
                if (answers!=null && (int)answers[0] == 1)
                {
                    isFirstActivationWarningDialogShown.ChangeFrom(this, true, true);
                }
                else
                {
                    dialogResult = false;
                }
            }
            return dialogResult;
        }

        /// <summary>
        /// This method has to be overridden in the case of LTM to return the custom content
        /// The other tools (ATV320,ATV32,ATV340) need not do the GetCustomBannerUserData as the popup pick the content from the resource file directly
        /// </summary>
        /// <returns></returns>
        protected virtual SystemUseNotificationDataModel GetCustomBannerUserData()
        {
            return null;
        }

        /// <summary>
        /// Skips the handshake when one is already active, then checks policy and login.
        /// </summary>
        protected virtual bool InitiateSecureConnection()
        {
            bool connectionResult = true;
            if (!handshakeDone)
            {
                connectionResult = DoNamaste();
            }

            if (connectionResult)
            {
                connectionResult = CheckForUserAuthentication();
            }

            // The teardown runs only if handshakeDone is true. When the handshake itself failed,
            // DoNamaste has already cleared the flag, so nothing is torn down.
            if (!connectionResult && handshakeDone)
            {
                // logout if things did not proceed as expected, otherwise the connection will have to be cycled by power cycle.
                ManageLogoutDisconnect();
            }

            return connectionResult;
        }

        /// <summary>
        /// A null policy or a ConnectionAllowed that is not true shows the refusal dialog and stops
        /// later retries. When the policy says login is required, DoLogin decides the result and
        /// the retry flag. When LoginRequired is null or false, access is granted without a login.
        /// </summary>
        protected virtual bool CheckForUserAuthentication()
        {
            SecurityCETPolicyResult policyResult = GetSecurityCETPolicy();
            bool result = policyResult?.ConnectionAllowed == true;
            if (!result)
            {
                _systemDevice?.FunctionManager?.DisplayComplexDialogBoxNoBorder("CALConnectionNotAllowedDialog", new object[] { true });
                _firstSecureConnectionRetry = false;
            }

            if (result)
            {
                if (policyResult.LoginRequired != null && policyResult.LoginRequired.Value)
                {
                    result = DoLogin();
                    _firstSecureConnectionRetry = result;
                    global::System.Diagnostics.Trace.WriteLine("RGB:: DoLogin Result :::: " + result);
                }
            }

            return result;
        }

        /// <summary>
        /// The collection is registered even when the channel list is null, so later lookups find
        /// the collection but may find no entry for a slot. When the kernel is null, nothing is
        /// registered.
        /// </summary>
        private void UpdateChannelInfo(List<ChannelDetails> getAllChannelUid)
        {
            // Function to update elements collection, if channel details elements are not available
            // add them, if channels are already added, update the details in them.

            LoginCredentialInfoCollection loginCredentialInfoCollection = null;
            if (kernel != null)
            {
                if (!kernel.ElementsProvider.ContainsElement("CALLoginCredentials"))
                {
                    loginCredentialInfoCollection = new LoginCredentialInfoCollection();
                    kernel.ElementsProvider.RegisterElement("CALLoginCredentials", loginCredentialInfoCollection);
                }
                else
                {
                    loginCredentialInfoCollection = kernel.ElementsProvider.GetElement<LoginCredentialInfoCollection>("CALLoginCredentials");
                }

                if (getAllChannelUid != null)
                {
                    // The internal service receives both the fresh channel list and the registered
                    // collection, and fills or updates the collection's entries.
                    kernel.ServicesManager.ExecuteInternalService("UpdateChannelInfoService", new object[] { getAllChannelUid, loginCredentialInfoCollection });
                }
            }
        }

        /// <summary>
        /// Runs a handshake, then keeps going only if the policy allows connection and says login
        /// is required. When both hold and the login succeeds, it logs out. If a secure connection
        /// is still required after that, it runs the handshake again and returns its result.
        /// </summary>
        private bool TestCompleteConnectLoginSequence()
        {

            bool connectionLoginSequenceResult = true;
            logoutRequired = false;

            if (CheckSecureConnectionRequired())
            {
                connectionLoginSequenceResult = DoNamaste();
                SecurityCETPolicyResult policyResult = GetSecurityCETPolicy();
                // This overwrites the handshake result. From here on, the flow depends only on the
                // policy reply.
                connectionLoginSequenceResult = (policyResult != null && policyResult.ConnectionAllowed == true && policyResult.LoginRequired != null) ? policyResult.LoginRequired.Value : false;
                {
                    if (connectionLoginSequenceResult)
                    {
                        connectionLoginSequenceResult = DoLogin();
                    }

                    if (connectionLoginSequenceResult && ManageLogoutDisconnect() && CheckSecureConnectionRequired())
                    {
                        connectionLoginSequenceResult = DoNamaste();
                    }
                }
            }

            return connectionLoginSequenceResult;
        }

        /// <summary>
        /// A secure connection is required only when the device reports security support and the
        /// channel security policy is Enabled. A missing or null reply at either step gives false.
        /// </summary>
        protected virtual bool CheckSecureConnectionRequired()
        {
            bool secureConnectionUsed = false;
            object[] returnObjects = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetSecuritySupport", new object[] { });
            if (returnObjects != null && returnObjects.Length != 0 && returnObjects[0] != null)
            {
                secureConnectionUsed = (bool)returnObjects[0];
                global::System.Diagnostics.Trace.WriteLine("RGB:: GetSecuritySupport Result :::: " + secureConnectionUsed);

                if (secureConnectionUsed)
                {
                    secureConnectionUsed = CheckChannelSecurityPolicy();
                }
            }

            return secureConnectionUsed;
        }

        /// <summary>
        /// GetBruteForcePolicy, GetSessionTimeoutPolicy and their setters below return the protocol
        /// reply array unchanged. DoExecute returns it to the caller as it is, without wrapping.
        /// </summary>
        private object[] GetBruteForcePolicy(uint channelId)
        {
            object[] parameters = { channelId };
            return ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetBruteForcePolicy", parameters);
        }

        private object[] GetSessionTimeoutPolicy(uint channelId)
        {
            object[] parameters = { channelId };
            return ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetSessionTimeoutPolicy", parameters);
        }

        private object[] SetBruteForcePolicy(object bruteForcePolicy)
        {
            object[] parameters = { bruteForcePolicy };
            return ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("SetBruteForcePolicy", parameters);
        }

        private object[] SetSessionTimeoutPolicy(object sessionTimeoutPolicy)
        {
            object[] parameters = { sessionTimeoutPolicy };
            return ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("SetSessionTimeoutPolicy", parameters);
        }

        /// <summary>
        /// Reports device security support alone, without the channel policy check of
        /// CheckSecureConnectionRequired. It also returns false when the owner or its
        /// ProtocolsManager is null.
        /// </summary>
        private bool CheckSecuritySupported()
        {
            bool secureConnectionUsed = false;
            object[] returnObjects = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("GetSecuritySupport", new object[] { });
            if (returnObjects != null && returnObjects.Length != 0 && returnObjects[0] != null)
            {
                secureConnectionUsed = (bool)returnObjects[0];
                global::System.Diagnostics.Trace.WriteLine("RGB:: CheckSecuritySupport Result :::: " + secureConnectionUsed);
            }

            return secureConnectionUsed;
        }

        /// <summary>
        /// Sends no channel id, unlike GetSecureChannelPolicy, which sends the slot's channel id.
        /// The reply is unboxed to SecurityState, so a reply of another type throws.
        /// </summary>
        private bool CheckChannelSecurityPolicy()
        {
            bool securityEnabled = false;
            object[] returnObjects = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetSecurityChannelPolicy", new object[] { });
            if (returnObjects != null && returnObjects.Length != 0 && returnObjects[0] != null)
            {
                securityEnabled = (LoginCredentialInfo.SecurityState)returnObjects[0] == LoginCredentialInfo.SecurityState.Enabled;
            }
            return securityEnabled;
        }

        /// <summary>
        /// Clears handshakeDone first, so a failed or unanswered attempt leaves the session marked
        /// as having no handshake. The cryptographic data is built only if it is not yet
        /// registered. When a reply arrives, its result is also pushed to the owner's
        /// UpdateHandshakeAttribute service if that service exists.
        /// </summary>
        protected virtual bool DoNamaste()
        {
            bool result = false;
            handshakeDone = false;

            if (!kernel.ElementsProvider.ContainsElement("CalCryptographicInfo"))
            {
                InitializeSecurityCryptoGraphicInfo();
            }

            object[] returnObjects = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("TryHandshake", new object[] { });
            if (returnObjects != null && returnObjects.Length != 0)
            {
                result = (bool)returnObjects[0];
                if (ownerDeviceBrick.SynchronousServiceExists("UpdateHandshakeAttribute"))
                {
                    ownerDeviceBrick.ExecuteSynchronousDeviceService("UpdateHandshakeAttribute", new object[] { result });
                }
                if (result)
                {
                    handshakeDone = true;
                }
            }

            global::System.Diagnostics.Trace.WriteLine("RGB:: Do Namaste Result :::: " + result);
            return result;
        }

        /// <summary>
        /// Combines the cipher suite data and the certificate data into one element, which the
        /// handshake requests read from the kernel. Either part may be null when its source service
        /// is missing or fails.
        /// </summary>
        private void InitializeSecurityCryptoGraphicInfo()
        {
            var cipherSuitesInfo = InitializeCipherSuites();
            var certificatesInfo = InitializeCertificates();
            CalCryptographicInfo calCryptographicInfo = new CalCryptographicInfo(cipherSuitesInfo, certificatesInfo);

            kernel.ElementsProvider.RegisterElement("CalCryptographicInfo", calCryptographicInfo);
        }

        /// <summary>
        /// When the GetSupportedCypherSuites service is registered, its reply must have at least
        /// two elements, the prefix bytes and then the suffix bytes. Either can be null through the
        /// `as` casts. With a shorter reply the method returns null.
        /// </summary>
        private CipherSuiteInfo InitializeCipherSuites()
        {
            CipherSuiteInfo cipherSuitesInfo = null;
            if (kernel.ServicesManager.SynchronousServiceRegistered("GetSupportedCypherSuites"))
            {
                object[] ciphersReturnObject = kernel.ServicesManager.ExecuteInternalService("GetSupportedCypherSuites", new object[] { });

                if (ciphersReturnObject != null && ciphersReturnObject.Length > 1)
                {
                    byte[] cipherSuitesLengthPrefixByte = ciphersReturnObject[0] as byte[];
                    byte[] cipherSuitesLengthSuffixByte = ciphersReturnObject[1] as byte[];
                    cipherSuitesInfo = new CipherSuiteInfo(cipherSuitesLengthPrefixByte, cipherSuitesLengthSuffixByte);
                }
            }
            else
            {
                // Without the service, a fixed two-byte prefix with a null suffix is used.
                cipherSuitesInfo = new CipherSuiteInfo(new byte[] { 00, 01 }, null);
            }
            return cipherSuitesInfo;
        }

        /// <summary>
        /// Returns certificate data only when the certificate service is registered, initialises,
        /// replies with at least two elements and reports true in the first element. Every other
        /// case returns null.
        /// </summary>
        private ICertificateInfo InitializeCertificates()
        {
            ICertificateInfo certificatesInfo = null;
            if (kernel.ServicesManager.SynchronousServiceRegistered("CertificateManagerService"))
            {
                bool certificateInit = kernel.ServicesManager.InitInternalService("CertificateManagerService", new object[] { });
                if (certificateInit)
                {
                    object[] certificatesReturnObject = kernel.ServicesManager.ExecuteInternalService("CertificateManagerService", new object[] { CertificateTypes.BCert });

                    if (certificatesReturnObject != null && certificatesReturnObject.Length > 1)
                    {
                        var isCertificateAvailable = (bool)certificatesReturnObject[0];
                        BCertCertificateInfo bCertCertificateInfo = certificatesReturnObject[1] as BCertCertificateInfo;
                        if (isCertificateAvailable)
                        {
                            // A new BCertCertificateInfo is built from the reply's private and
                            // public byte arrays.
                            certificatesInfo = new BCertCertificateInfo(bCertCertificateInfo.PrivateCertificateBytes, bCertCertificateInfo.PublicCertificateBytes);
                        }
                    }

                }
            }
            return certificatesInfo;
        }       


        /// <summary>
        /// Works like DoNamaste but sends TryRecallHandshake. It does not clear handshakeDone
        /// first, so a failed recall leaves the earlier flag value in place.
        /// </summary>
        private bool DoRecallNamaste()
        {
            bool result = false;
            if (!kernel.ElementsProvider.ContainsElement("CalCryptographicInfo"))
            {
                InitializeSecurityCryptoGraphicInfo();
            }
            object[] returnObjects = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("TryRecallHandshake", new object[] { });
            if (returnObjects != null && returnObjects.Length != 0)
            {
                result = (bool)returnObjects[0];

                if (ownerDeviceBrick.SynchronousServiceExists("UpdateHandshakeAttribute"))
                {
                    ownerDeviceBrick.ExecuteSynchronousDeviceService("UpdateHandshakeAttribute", new object[] { result });
                }

                if (result)
                {
                    handshakeDone = true;
                }
            }

            global::System.Diagnostics.Trace.WriteLine("RGB:: DoRecallNamaste Result :::: " + result);
            return result;

        }

        /// <summary>
        /// Returns null when there is no reply or the first element is not a
        /// SecurityCETPolicyResult. Callers treat null as connection not allowed and login not
        /// required.
        /// </summary>
        private SecurityCETPolicyResult GetSecurityCETPolicy()
        {
            SecurityCETPolicyResult result = null;
            object[] returnObjects = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetSecurityCETPolicy", new object[] { });
            if (returnObjects != null && returnObjects.Length != 0)
            {
                SecurityCETPolicyResult policyResult = returnObjects[0] as SecurityCETPolicyResult;
                if (policyResult != null)
                {
                    result = policyResult;
                }
            }
            global::System.Diagnostics.Trace.WriteLine("RGB:: CheckLoginRequired Result :::: " + result);
            return result;
        }

        /// <summary>
        /// Returns false for a null policy or a null LoginRequired.
        /// </summary>
        private bool CheckLoginRequired()
        {
            bool loginRequired = false;
            var policyResult = GetSecurityCETPolicy();
            if (policyResult != null)
            {
                if (policyResult.LoginRequired != null)
                {
                    loginRequired = policyResult.LoginRequired.Value;
                }
            }
            global::System.Diagnostics.Trace.WriteLine("RGB:: CheckLoginRequired Result :::: " + loginRequired);
            return loginRequired;
        }

        /// <summary>
        /// Returns false for a null policy or a null ConnectionAllowed.
        /// </summary>
        private bool CheckConnectionAllowed()
        {
            bool connectionAllowed = false;
            var policyResult = GetSecurityCETPolicy();
            if (policyResult != null)
            {
                if (policyResult.ConnectionAllowed != null)
                {
                    connectionAllowed = policyResult.ConnectionAllowed.Value;
                }
            }
            global::System.Diagnostics.Trace.WriteLine("RGB:: CheckConnectionAllowed Result :::: " + connectionAllowed);
            return connectionAllowed;
        }

        /// <summary>
        /// Hands the credential prompt and exchange to the owner's LoginManagerService. The flag
        /// mirrors the result, so only a successful login leads to a later PasswordLogout. If the
        /// service is missing or gives no reply, the result is false and the flag is left
        /// unchanged.
        /// </summary>
        private bool DoLogin()
        {
            bool loginResult = false;
            if (ownerDeviceBrick.SynchronousServiceExists("LoginManagerService"))
            {
                object[] returnObjectForLogin = ownerDeviceBrick.ExecuteSynchronousDeviceService("LoginManagerService", new object[] { });
                if (returnObjectForLogin != null && returnObjectForLogin.Length != 0)
                {
                    loginResult = (bool)returnObjectForLogin[0];
                    logoutRequired = loginResult;
                }
            }

            return loginResult;
        }

        /// <summary>
        /// Queries the policy for the slot's channel, or for DefaultChannelId when the slot has no
        /// credential info. With no reply it returns the enum's default value.
        /// </summary>
        private LoginCredentialInfo.SecurityState GetSecureChannelPolicy(SlotId slotId)
        {
            uint channelId = DefaultChannelId;
            LoginCredentialInfo loginCredentialInfo = GetLoginCredentialInfo(slotId);
            if (loginCredentialInfo != null)
            {
                channelId = loginCredentialInfo.ChannelInfo.ChannelId;
            }

            LoginCredentialInfo.SecurityState securityState = default(LoginCredentialInfo.SecurityState);
            object[] returnObjects = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetSecurityChannelPolicy", new object[] { channelId });
            if (returnObjects != null && returnObjects.Length != 0)
            {
                securityState = (LoginCredentialInfo.SecurityState)returnObjects[0];
            }

            return securityState;
        }

        /// <summary>
        /// The explicit cast lets a null element through but throws on any other type.
        /// </summary>
        private CredentialRules GetSecureUserPolicy(SlotId slotId)
        {
            CredentialRules credentialRules = null;
            uint channelId = DefaultChannelId;
            LoginCredentialInfo loginCredentialInfo = GetLoginCredentialInfo(slotId);
            if (loginCredentialInfo != null)
            {
                channelId = loginCredentialInfo.ChannelInfo.ChannelId;
            }

            object[] returnObjects = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetSecurityUserPolicy", new object[] { channelId });
            if (returnObjects != null && returnObjects.Length != 0)
            {
                credentialRules = (CredentialRules)returnObjects[0];
            }

            return credentialRules;
        }

        /// <summary>
        /// Returns null until UpdateChannelInfo has registered the collection, or when the
        /// collection has no entry for the slot. In that case callers fall back to
        /// DefaultChannelId.
        /// </summary>
        private LoginCredentialInfo GetLoginCredentialInfo(SlotId slotId)
        {
            LoginCredentialInfo loginCredentialInfo = null;
            if (kernel.ElementsProvider.ContainsElement("CALLoginCredentials"))
            {
                LoginCredentialInfoCollection loginCredentialInfoCollection = kernel.ElementsProvider.GetElement<LoginCredentialInfoCollection>("CALLoginCredentials");
                loginCredentialInfo = loginCredentialInfoCollection.GetLoginCredentialInfo(slotId);
            }
            return loginCredentialInfo;
        }

        /// <summary>
        /// Returns false when the owner, its ProtocolsManager or the reply is missing, or when the
        /// first element is not a bool. The pattern match does not throw on a wrong type.
        /// </summary>
        private bool SetSecurityProfile(SecurityPolicy securityPolicy)
        {
            bool success = false;

            object[] returnValue = ownerDeviceBrick?.ProtocolsManager?.ExecuteCommunicationService("SetSecurityProfile", new object[] { securityPolicy });
            if (returnValue != null && returnValue.Length != 0)
            {
                if (returnValue[0] is bool result)
                {
                    success = result;
                }
            }
            return success;
        }

        /// <summary>
        /// Sends the rules together with the slot's channel id and caches the rules on the
        /// credential info when the reply is true. As in SetSecureUserPolicy, a slot without
        /// credential info returns false.
        /// </summary>
        private bool GetSecurityUserPolicy(CredentialRules credentialRules, SlotId slotId)
        {
            bool getSecureUserPolicyResult = false;
            uint channelId = DefaultChannelId;
            LoginCredentialInfo loginCredentialInfo = GetLoginCredentialInfo(slotId);
            if (loginCredentialInfo != null)
            {
                channelId = loginCredentialInfo.ChannelInfo.ChannelId;
            }

            object[] returnObjects = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetSecurityUserPolicy", new object[] { credentialRules, channelId });
            if (returnObjects != null && returnObjects.Length != 0 && loginCredentialInfo != null)
            {
                getSecureUserPolicyResult = (bool)returnObjects[0];
                if (getSecureUserPolicyResult)
                {
                    loginCredentialInfo.LoginCredentialRules = credentialRules;
                }
            }

            return getSecureUserPolicyResult;
        }

        /// <summary>
        /// This and the three banner methods below pass the protocol reply back unchanged, with no
        /// check of its content.
        /// </summary>
        private object[] GetContentOfHeaderForBannerPolicy()
        {
            object[] resultValues = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetContentOfHeaderForBannerPolicy", new object[] { });
            return resultValues;
        }

        private object[] GetContentOfBodyForBannerPolicy()
        {
            object[] resultValues = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("GetContentOfBodyForBannerPolicy", new object[] { });
            return resultValues;
        }

        private object[] SetContentOfBodyForBannerPolicy(SystemUseNotificationDataModel serviceDataModel)
        {
            object[] resultValues = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("SetContentOfBodyForBannerPolicy", new object[] { serviceDataModel });
            return resultValues;
        }

        private object[] SetContentOfHeaderForBannerPolicy(SystemUseNotificationDataModel serviceDataModel)
        {
            object[] resultValues = ownerDeviceBrick.ProtocolsManager.ExecuteCommunicationService("SetContentOfHeaderForBannerPolicy", new object[] { serviceDataModel });
            return resultValues;
        }
    }
}
