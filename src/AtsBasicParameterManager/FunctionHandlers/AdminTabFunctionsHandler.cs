/*
 * Controls whether the SecurityTab of the "DEV#Drive" device view is shown by calling the kernel's
 * tab-panel service. Visibility is worked out from three inputs: the synchronization state from
 * the base class, whether the device reports an Admin or Service role for the current user, and a
 * boolean service-authentication attribute in the system device's extra-data parameter model.
 * Bricks are looked up in the constructor. Attribute subscriptions are made in InitializeHandler
 * and removed in ReleaseHandler, so those two calls must pair. Each change handler reads the
 * synchronization attribute's text before deciding anything.
 */
using System;
using ArchitectureLayer;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using Tools.CyberSecurity;

namespace AtsBasicParameterManager.FunctionHandlers
{
    /// <summary>
    /// Shows or hides the device's SecurityTab according to sync state, user role and service
    /// authentication.
    /// </summary>
    public class AdminTabFunctionsHandler : DeviceFunctionsHandler
    {
        /// <summary>
        /// Path of the login-result flag, read through the system device brick's
        /// ExtraDataParametersManager.
        /// </summary>
        private const string IsLoginSuccessfulAttributePath = "MDL#Environment" +
                                                "|CFG#AdditionnalStates" +
                                                "|CFG#ProtectionStates" +
                                                "|ATB#IsLoginSuccessful";

        private readonly ParametersManagerBrick _pmBrick;
        /// <summary>
        /// Drive device brick whose protocols manager answers the user-role query in IsAdminUser.
        /// When it is null, IsAdminUser returns false for every user.
        /// </summary>
        private readonly DeviceBrick _deviceBrick;
        /// <summary>
        /// Fetched as a DeviceBrick and then cast. It is null if the element is not a
        /// SystemDeviceBrick, and then no login subscription is made.
        /// </summary>
        private readonly SystemDeviceBrick _systemDeviceBrickInstance;

        private IAttribute _serviceAuthenticator;
        private IAttribute _isLoginSuccessfulAttribute;
        private IAttribute _dtmViewVisibilityAttribute;

        /// <summary>
        /// Appended to the kernel's domain id to find the system device element.
        /// </summary>
        private const string SystemDevicePath = "#SystemDeviceModule" +
                                                "#SystemDeviceModule.DD.SystemDevice";

        /// <summary>
        /// Port of the system device's extra-data parameter model, set in InitializeHandler. Until
        /// then IsServiceUser returns false.
        /// </summary>
        private IParametersManagerPort _extraDataParameterModel;
        /// <summary>
        /// Only looks up the bricks here. No events are attached until InitializeHandler runs.
        /// </summary>
        public AdminTabFunctionsHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            _pmBrick = pmBrick;
            _deviceBrick = Kernel?.ElementsProvider?.GetElement<DeviceBrick>(
                Kernel?.DomainId + "#DEV#Drive#DeviceModule.DD.Device");
            _systemDeviceBrickInstance = Kernel?.ElementsProvider?.GetElement<DeviceBrick>(
                Kernel.DomainId + SystemDevicePath) as SystemDeviceBrick;
        }

        /// <summary>
        /// Subscribes three attributes in a fixed order inside one try block. If a lookup throws,
        /// the attributes after it stay unsubscribed and the exception is discarded.
        /// </summary>
        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                _extraDataParameterModel = Kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(Kernel.DomainId +
                    "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort;
                _dtmViewVisibilityAttribute = _extraDataParameterModel?.GetAttribute(
                              "MDL#Environment|CFG#States" +
                              "|CFG#ApplicativeStates|ATB#DtmGuiVisible");
                if (_dtmViewVisibilityAttribute != null)
                {
                    _dtmViewVisibilityAttribute.ValueChanged += DtmViewVisibilityValueAttributeChanged;
                }

                // Read through the base class's extra-data port accessor, not through
                // _extraDataParameterModel, which IsServiceUser uses later.
                _serviceAuthenticator = GetExtraDataParameterManagerPort()?.GetAttribute
                ("MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value");
                if (_serviceAuthenticator != null)
                {
                    _serviceAuthenticator.ValueChanged += ServiceAuthenticatorValueChanged;
                }

                _isLoginSuccessfulAttribute = _systemDeviceBrickInstance?.ExtraDataParametersManager?.GetAttribute
                    (IsLoginSuccessfulAttributePath);
                if (_isLoginSuccessfulAttribute != null)
                {
                    // A login change re-evaluates the tab, but only while the DTM-synchronized
                    // flag reads "YES".
                    _isLoginSuccessfulAttribute.ValueChanged += SetAdminTabVisibilityForEngineerUser;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Detaches the same three handlers. The null checks match those in InitializeHandler, so
        /// attributes that were never found are skipped.
        /// </summary>
        public override void ReleaseHandler()
        {
            try
            {
                base.ReleaseHandler();
                if (_dtmViewVisibilityAttribute != null)
                {
                    _dtmViewVisibilityAttribute.ValueChanged -= DtmViewVisibilityValueAttributeChanged;
                }

                if (_serviceAuthenticator != null)
                {
                    _serviceAuthenticator.ValueChanged -= ServiceAuthenticatorValueChanged;
                }
                if (_isLoginSuccessfulAttribute != null)
                {
                    _isLoginSuccessfulAttribute.ValueChanged -= SetAdminTabVisibilityForEngineerUser;
                }
            }
            catch (Exception)
            {
            }
        }
        /// <summary>
        /// The base class calls this on synchronization changes. isOnline gates the tab, and the
        /// role is checked inside SetAdminTabVisibility.
        /// </summary>
        protected override void UpdateFunctionsOnSynchronization(bool isOnline)
        {
            try
            {
                SetAdminTabVisibility(isOnline);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Modification permission has no effect on the tab.
        /// </summary>
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
        }
        private void SetAdminTabVisibilityForEngineerUser(object sender, IAttribute attribute)
        {
            if (SynchronizationAttribute != null)
            {
                if (SynchronizationAttribute.AsString().
                        Equals("YES", StringComparison.InvariantCultureIgnoreCase))
                {
                    // IsAdminUser queries the device on each call. A false result sends
                    // visible=false, so service authentication without an Admin or Service role
                    // still hides the tab on this path.
                    if (!IsAdminUser())
                    {
                        SetAdminTabVisibility(false);
                        return;
                    }
                    SetAdminTabVisibility(true);
                }
            }
        }

        /// <summary>
        /// Acts only when service authentication becomes true and the DTM sync state is YES, SYNC
        /// or NOSYNC. The tab then follows service authentication alone, ignoring the admin role.
        /// </summary>
        private void ServiceAuthenticatorValueChanged(object sender, IAttribute attribute)
        {
            // Only a true value acts. A change to false leaves the tab as it is until another
            // event recomputes it.
            if (attribute != null && attribute.AsBoolean())
            {
                if (SynchronizationAttribute == null)
                {
                    // Replaces the base class's synchronization attribute with the DtmSynchronized
                    // one. The base class then unsubscribes on release from an attribute it never
                    // subscribed to.
                    SynchronizationAttribute = GetAttributeFromExtraDataPm(
                        "MDL#Environment|CFG#States" +
                        "|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value");
                }

                if (SynchronizationAttribute != null)
                {
                    // The comparisons ignore case, so "sync" passes. An empty or unrecognised
                    // value returns without touching the tab.
                    if (!(SynchronizationAttribute.AsString().
                        Equals("YES", StringComparison.InvariantCultureIgnoreCase) ||
                        SynchronizationAttribute.AsString().Equals("SYNC", StringComparison.InvariantCultureIgnoreCase) ||
                        SynchronizationAttribute.AsString().Equals("NOSYNC", StringComparison.InvariantCultureIgnoreCase)))
                    {
                        return;
                    }

                    UpdateAdminTabVisibilityFromServiceTabVisibility();
                }
            }
        }

        /// <summary>
        /// Example: isOnline true and device role Admin gives true. isOnline false gives false, and
        /// the &amp;&amp; short-circuit then skips the device query and the attribute read.
        /// </summary>
        private void SetAdminTabVisibility(bool isOnline)
        {
            // Visible only when online and the user is admin, service-role, or
            // service-authenticated.
            bool isVisible = isOnline && (IsAdminUser() || IsServiceUser());
            // Targets view "DEV#Drive", tab "SecurityTab". Nothing is sent if Kernel or
            // ServicesManager is null.
            Kernel?.ServicesManager?.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab",
                "DEV#Drive",
                "SecurityTab",
                isVisible);
        }

        /// <summary>
        /// Unlike SetAdminTabVisibility, there is no online or role check here: a true
        /// authentication flag alone shows the tab.
        /// </summary>
        private void UpdateAdminTabVisibilityFromServiceTabVisibility()
        {
            Kernel?.ServicesManager?.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab",
                "DEV#Drive",
                "SecurityTab",
                IsServiceUser());
        }

        private bool IsServiceUser()
        {
            bool isServiceTab = false;

            // Reloaded from the extra-data model on every call, overwriting the subscribed
            // reference. The handler released later is whichever attribute was read last.
            _serviceAuthenticator = _extraDataParameterModel?.GetAttribute
                ("MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value");
            // Returns true only for a non-null attribute that reads true. A null or false
            // attribute leaves the result false.
            if (_serviceAuthenticator != null && _serviceAuthenticator.AsBoolean())
            {
                isServiceTab = _serviceAuthenticator.AsBoolean();
            }

            return isServiceTab;
        }

        private bool IsAdminUser()
        {
            CredentialRules credentialRules = null;
            // The first return value must be a CredentialRules. An empty array, a null reply or
            // another type leaves credentialRules null.
            object[] returnValues = _deviceBrick?.ProtocolsManager?.ExecuteCommunicationService(
                "GetSecurityUserPolicyWithUserRole");
            if (returnValues != null && returnValues.Length > 0)
            {
                var securityData = returnValues[0] as CredentialRules;
                if (securityData != null)
                {
                    credentialRules = securityData;
                }
            }

            // The Service role counts as admin here. A missing or unexpected reply means not
            // admin.
            return credentialRules != null && (credentialRules.UserRole == UserRole.Admin || credentialRules.UserRole == UserRole.Service);
        }

        /// <summary>
        /// Any DTM visibility change with a recognised sync state forces the tab visible. Role is
        /// still checked inside SetAdminTabVisibility.
        /// </summary>
        private void DtmViewVisibilityValueAttributeChanged(object sender, IAttribute attribute)
        {
            // Fetched lazily here, as in ServiceAuthenticatorValueChanged. After the first fetch
            // the same attribute is reused.
            if (SynchronizationAttribute == null)
            {
                SynchronizationAttribute = GetAttributeFromExtraDataPm(
                    "MDL#Environment|CFG#States" +
                    "|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value");
            }

            if (SynchronizationAttribute != null)
            {
                if (SynchronizationAttribute.AsString().
                        Equals("YES", StringComparison.InvariantCultureIgnoreCase)
                    || SynchronizationAttribute.AsString().
                        Equals("SYNC", StringComparison.InvariantCultureIgnoreCase)
                    || SynchronizationAttribute.AsString().
                        Equals("NOSYNC", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Passes true as the online flag. The DtmGuiVisible value itself is never
                    // read, so an event that hides the DTM view also takes this path.
                    SetAdminTabVisibility(true);
                }
            }
        }
    }
}
