/*
 * Keeps a boolean status-bar attribute that shows or hides user management in step with the login,
 * service-authentication, synchronization and DTM view states. The constructor finds the target
 * visibility attribute through the kernel's element provider. InitializeHandler, run after
 * start-up, looks up the source attributes and subscribes to their ValueChanged events, and
 * ReleaseHandler unsubscribes them. Every path ends in ShowUserManagementInStatusBar. The shown
 * state is a successful login without service authentication, while the synchronization and
 * service-authentication handlers can only hide it.
 */
using System;
using ArchitectureLayer.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicParameterManager.FunctionHandlers
{
    /// <summary>
    /// specialized functionality handler for Status bar of user management
    /// </summary>
    public class StatusBarUserManagementFunctionalHandler : DeviceFunctionsHandler
    {
        private readonly SystemDeviceBrick _systemDeviceBrickInstance;
        private readonly ParametersManager.Architecture.ParametersManagerBrick _environmentPm;
        /// <summary>
        /// Target attribute that the handler writes; when it is null, InitializeHandler subscribes
        /// to nothing and ShowUserManagementInStatusBar writes nothing.
        /// </summary>
        private readonly IAttribute _isStatusBarUserManagementVisible;
        /// <summary>
        /// These source attributes stay null until InitializeHandler resolves them, and any of them
        /// may stay null if its path is not found.
        /// </summary>
        private IAttribute _isSynchronization;
        private IAttribute _serviceAuthenticator;
        private IAttribute _dtmViewVisibilityAttribute;
        private IAttribute _isLoginSuccessfulAttribute;
        private const string SynchronizedAtbPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        private const string ServiceAuthenticatorAtbPath = "MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value";
        private const string ShowStatusBarUserManagementVisibilityAttribute = "MDL#Environment|CFG#ShowStatusBarUserManagement|ATB#ShouldShowStatusBarUserManagement";
        private const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private const string IsLoginSuccessfulAttributePath = "MDL#Environment|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#IsLoginSuccessful";
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="pmBrick">ParameterManager where it is defined</param>
        public StatusBarUserManagementFunctionalHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            // Without a kernel or element provider, all three readonly fields stay null, and the
            // handler then does nothing for its whole lifetime.
            if (Kernel != null && Kernel.ElementsProvider != null)
            {
                var deviceBrick = Kernel.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId + "#DEV#Drive#DeviceModule.DD.Device");
                _systemDeviceBrickInstance = Kernel.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId + SystemDevicePath) as SystemDeviceBrick;
                // The environment parameter manager is reached through the drive device brick's
                // kernel; if that brick is missing, the null-conditional chain leaves
                // _environmentPm null.
                _environmentPm = deviceBrick?.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(deviceBrick?.Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                _isStatusBarUserManagementVisible = _environmentPm?.GetElement(ShowStatusBarUserManagementVisibilityAttribute) as IAttribute;
            }
        }

        /// <summary>
        /// Updates the user management visibility in the status bar when modification allowance changes.
        /// </summary>
        /// <param name="isAllowModification"></param>
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                // Recomputes visibility from the login attribute whatever isAllowModification is,
                // and any exception thrown while doing so is swallowed.
                SetUserManagementInStatusBarVisibility(this, _isLoginSuccessfulAttribute);
            }
            catch (Exception)
            {
                //ignored
            }
        }

        /// <summary>
        /// This method should be called at the end of StartAll
        /// </summary>
        public override void InitializeHandler()
        {
            try
            {
                // The source attributes are looked up and subscribed only when the target
                // attribute was found, since without it no change could be written.
                if (_isStatusBarUserManagementVisible != null)
                {
                    _dtmViewVisibilityAttribute = GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmGuiVisible");
                    if (_dtmViewVisibilityAttribute != null)
                    {
                        _dtmViewVisibilityAttribute.ValueChanged += DtmViewVisibilityValueAttributeChanged;
                    }
                    _isSynchronization = GetExtraDataParameterManagerPort()?.GetAttribute(SynchronizedAtbPath);
                    if (_isSynchronization != null)
                    {
                        _isSynchronization.ValueChanged += SynchronizationValueChanged;
                    }
                    _serviceAuthenticator = GetExtraDataParameterManagerPort()?.GetAttribute(ServiceAuthenticatorAtbPath);
                    if (_serviceAuthenticator != null)
                    {
                        _serviceAuthenticator.ValueChanged += ServiceAuthenticatorValueChanged;
                    }
                    _isLoginSuccessfulAttribute = _systemDeviceBrickInstance?.ExtraDataParametersManager?.GetAttribute(IsLoginSuccessfulAttributePath);
                    if (_isLoginSuccessfulAttribute != null)
                    {
                        _isLoginSuccessfulAttribute.ValueChanged += SetUserManagementInStatusBarVisibility;
                        // Applies the current login state at once, so the status bar is right
                        // before any ValueChanged event fires.
                        SetUserManagementInStatusBarVisibility(this, _isLoginSuccessfulAttribute); 
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        /// <summary>
        /// This method should be called at the end of ReleaseAll.
        /// </summary>
        public override void ReleaseHandler()
        {
            // Unsubscribes each handler that was attached; the fields keep their references, so a
            // second release detaches the same handlers again.
            try
            {
                if (_isSynchronization != null)
                {
                    _isSynchronization.ValueChanged -= SynchronizationValueChanged;
                }
                if (_serviceAuthenticator != null)
                {
                    _serviceAuthenticator.ValueChanged -= ServiceAuthenticatorValueChanged;
                }
                if (_dtmViewVisibilityAttribute != null)
                {
                    _dtmViewVisibilityAttribute.ValueChanged -= DtmViewVisibilityValueAttributeChanged;
                }
                if (_isLoginSuccessfulAttribute != null)
                {
                    _isLoginSuccessfulAttribute.ValueChanged -= SetUserManagementInStatusBarVisibility;
                }
            }
            catch (Exception)
            {
                //ignored  
            }
        }

        /// <summary>
        /// Visible only when the login attribute is true and service authentication is false; for
        /// example, login true with authentication false gives true, and login true with
        /// authentication true gives false.
        /// </summary>
        private void SetUserManagementInStatusBarVisibility(object sender, IAttribute attribute)
        {
            if (attribute != null)
            {
                ShowUserManagementInStatusBar(attribute.AsBoolean()&&!_serviceAuthenticator.AsBoolean());
            }
        }

        private void SynchronizationValueChanged(object sender, IAttribute attribute)
        {
            var attributeValue = attribute?.AsString();
            // Matches "YES" exactly and with case, unlike the case-insensitive check in the DTM
            // handler.
            if (attributeValue != null && attributeValue.Equals("YES"))
            {
                // Reads the service-authentication attribute again by path from _environmentPm
                // instead of using the subscribed _serviceAuthenticator field.
                var serviceAuthenticatorAtb = _environmentPm?.GetElement(ServiceAuthenticatorAtbPath) as IAttribute;
                if (serviceAuthenticatorAtb != null && serviceAuthenticatorAtb.AsBoolean())
                {
                    ShowUserManagementInStatusBar(false);
                }
            }
        }

        private void ServiceAuthenticatorValueChanged(object sender, IAttribute attribute)
        {
            // Hides only when service authentication turns true while synchronization already
            // reads exactly "YES"; a change to false leaves the status bar as it is.
            if (attribute != null && attribute.AsBoolean()&& _isSynchronization != null && _isSynchronization.AsString().Equals("YES"))
            {
                ShowUserManagementInStatusBar(false);
            }
        }

        private void ShowUserManagementInStatusBar(bool statusBarState)
        {
            if (_isStatusBarUserManagementVisible != null)
            {
                _isStatusBarUserManagementVisible.ChangeFrom(this, statusBarState, true);
            }
        }
        private void DtmViewVisibilityValueAttributeChanged(object sender, IAttribute attribute)
        {
            attribute?.AsString();
            // The DtmSynchronized attribute is resolved on the first DTM view change and cached in
            // SynchronizationAttribute for later events.
            if (SynchronizationAttribute == null)
            {
                SynchronizationAttribute =
                    GetAttributeFromExtraDataPm("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value");
            }
            // Accepts YES, SYNC or NOSYNC in any letter case; any other value, such as "NO",
            // leaves the status bar unchanged.
            if (SynchronizationAttribute != null
                && (SynchronizationAttribute.AsString().
                        Equals("YES", StringComparison.InvariantCultureIgnoreCase)
                    || SynchronizationAttribute.AsString().
                        Equals("SYNC", StringComparison.InvariantCultureIgnoreCase)
                    || SynchronizationAttribute.AsString().
                        Equals("NOSYNC", StringComparison.InvariantCultureIgnoreCase)))
            {
                // Hides first and then recomputes from the login state, so the final value is
                // login && !service authentication; with login true and authentication false, the
                // attribute goes false and then true.
                ShowUserManagementInStatusBar(false);
                SetUserManagementInStatusBarVisibility(this, _isLoginSuccessfulAttribute);
            }
        }
    }
}
