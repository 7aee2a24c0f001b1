/*
 * Drives the ShouldShowStatusBarUserManagement attribute, which shows the user-management entry in
 * the status bar when login has succeeded and the user is not authenticated as service. The
 * constructor locates that attribute in the extra-data parameter model; when it is missing,
 * InitializeHandler subscribes to nothing. Otherwise InitializeHandler subscribes to the
 * synchronization, service-authentication, DtmGuiVisible and login-success attributes, then sets
 * the initial state from the login value. Synchronization and service-authentication changes can
 * only hide the entry, while the login, DtmGuiVisible and allow-modification paths recompute it
 * through SetUserManagementInStatusBarVisibility.
 */
using System;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsOptimumParameterManager.FunctionHandlers
{
    /// <summary>
    /// 
    /// </summary>
    public class StatusBarUserManagementFunctionalHandler : DeviceFunctionsHandler
    {
        #region private fields
        /// <summary>
        /// The source of the login-success attribute.
        /// </summary>
        private readonly SystemDeviceBrick _systemDeviceBrickInstance;
        /// <summary>
        /// The extra-data parameter model, found through the device brick's kernel. It provides the
        /// output attribute and, in SynchronizationValueChanged, the service-authentication value.
        /// </summary>
        private readonly  ParametersManagerBrick _environmentPm;

        /// <summary>
        /// The one attribute this class writes. Every show or hide goes through
        /// ShowUserManagementInStatusBar, which skips the write when this is null.
        /// </summary>
        private readonly IAttribute _isStatusBarUserManagementVisible;
        private const string SynchronizedAtbPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        private const string ServiceAuthenticatorAtbPath = "MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value";
        private const string ShowStatusBarUserManagementVisibilityAttribute = "MDL#Environment|CFG#ShowStatusBarUserManagement|ATB#ShouldShowStatusBarUserManagement";
        private const string SystemDevicePath = "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice";
        private const string IsLoginSuccessfulAttributePath = "MDL#Environment|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#IsLoginSuccessful";

        private IAttribute _isSynchronization;
        private IAttribute _serviceAuthenticator;
        private IAttribute _dtmViewVisibilityAttribute;
        private IAttribute _isLoginSuccessfulAttribute;
        #endregion private fields

        #region Constructor
        /// <summary>
        /// constructor
        /// </summary>
        /// <param name="pmBrick"></param>
        public StatusBarUserManagementFunctionalHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            // With no Kernel or ElementsProvider, all readonly fields stay null, which makes
            // InitializeHandler a no-op.
            if (Kernel != null && Kernel.ElementsProvider != null)
            {
                var systemDeviceBrick = Kernel.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId + "#DEV#Drive#DeviceModule.DD.Device");
                _systemDeviceBrickInstance = Kernel.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId + SystemDevicePath) as SystemDeviceBrick;
                // Resolved through the device brick's Kernel rather than this handler's, and null
                // when that device brick is not found.
                _environmentPm = systemDeviceBrick?.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(systemDeviceBrick?.Kernel.DomainId +
                                             "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");

                // The as cast leaves the field null when the element is missing or is not an
                // IAttribute.
                _isStatusBarUserManagementVisible = _environmentPm?.GetElement(ShowStatusBarUserManagementVisibilityAttribute) as IAttribute;
            }
        }
        #endregion Constructor

        #region overridden methods
        /// <summary>
        /// Functions Handler for user management visibility in status bar
        /// </summary>
        /// <param name="isAllowModification"></param>
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
               // The isAllowModification flag is ignored; the state is recomputed from the login
               // and service attributes.
               SetUserManagementInStatusBarVisibility(this, _isLoginSuccessfulAttribute);
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Initialize Handler
        /// </summary>
        public override void InitializeHandler()
        {
            try
            {
                // Every output goes through _isStatusBarUserManagementVisible, so without it
                // nothing is subscribed.
                if (_isStatusBarUserManagementVisible != null)
                {
                    var systemExtraDataParameterPM = GetExtraDataParameterManagerPort();
                    _dtmViewVisibilityAttribute = GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmGuiVisible");
                    if ( _dtmViewVisibilityAttribute != null)
                    {
                        _dtmViewVisibilityAttribute.ValueChanged += DtmViewVisibilityValueAttributeChanged;
                    }
                    _isSynchronization = systemExtraDataParameterPM?.GetAttribute(SynchronizedAtbPath);

                    if (_isSynchronization != null)
                    {
                        _isSynchronization.ValueChanged += SynchronizationValueChanged;
                    }


                    _serviceAuthenticator = systemExtraDataParameterPM?.GetAttribute(ServiceAuthenticatorAtbPath);

                    if (_serviceAuthenticator != null)
                    {
                        _serviceAuthenticator.ValueChanged += ServiceAuthenticatorValueChanged;
                    }
                    // Read from the system device's extra-data manager rather than from the port
                    // used for the other attributes.
                    _isLoginSuccessfulAttribute = _systemDeviceBrickInstance?.ExtraDataParametersManager?.GetAttribute(IsLoginSuccessfulAttributePath);
                    

                    if (_isLoginSuccessfulAttribute != null)
                    {
                        _isLoginSuccessfulAttribute.ValueChanged += SetUserManagementInStatusBarVisibility;
                        // Applies the current login state once, because the ValueChanged
                        // subscription only covers later changes.
                        SetUserManagementInStatusBarVisibility(this, _isLoginSuccessfulAttribute);
                    }
                   
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Release Handler
        /// </summary>
        public override void ReleaseHandler()
        {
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
            }
        }

        #endregion

        #region private methods

        private void SetUserManagementInStatusBarVisibility(object sender, IAttribute attribute)
        {
            if (attribute != null)
            {
                // A missing service-authentication attribute counts as not authenticated. For
                // example, login true with service false shows the entry, and login true with
                // service true hides it.
                bool isAuthenticatedAsService = _serviceAuthenticator?.AsBoolean() ?? false;
                ShowUserManagementInStatusBar(attribute.AsBoolean() && !isAuthenticatedAsService);
            }
        }

        private void SynchronizationValueChanged(object sender, IAttribute attribute)
        {
            var attrValue = attribute?.AsString();
            if (attrValue != null && attrValue.Equals("YES"))
            {
                // Reads service authentication from _environmentPm by element lookup, not through
                // the cached _serviceAuthenticator. This path only hides: a YES without service
                // authentication, or any other value, leaves the entry as it is.
                var serviceAuthenticatorAttribute = _environmentPm?.GetElement(ServiceAuthenticatorAtbPath) as IAttribute;
                if (serviceAuthenticatorAttribute != null && serviceAuthenticatorAttribute.AsBoolean())
                {
                    ShowUserManagementInStatusBar(false);
                }
            }
        }
        /// <summary>
        /// Checks _isSynchronization for null; this method is subscribed only after
        /// _isSynchronization was looked up, which may have returned null.
        /// </summary>
        private void ServiceAuthenticatorValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null && attribute.AsBoolean())
            {
                // When service authentication turns false, nothing is shown again here; the entry
                // returns only through a recompute path.
                if (_isSynchronization != null && _isSynchronization.AsString().Equals("YES"))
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
            // The new DtmGuiVisible value is not used; only the synchronization state decides.
            var value = attribute?.AsString();
            if (SynchronizationAttribute == null)
            {
                // Fills the inherited SynchronizationAttribute with the DtmSynchronized attribute
                // when it is still null, so later reads of that property see this attribute.
                SynchronizationAttribute = GetAttributeFromExtraDataPm("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value");
            }

            if (SynchronizationAttribute != null)
            {
                // YES, SYNC and NOSYNC match in any letter case; other values leave the entry as
                // it is.
                if (SynchronizationAttribute.AsString().Equals("YES", StringComparison.InvariantCultureIgnoreCase) || SynchronizationAttribute.AsString().Equals("SYNC", StringComparison.InvariantCultureIgnoreCase)
                    || SynchronizationAttribute.AsString().Equals("NOSYNC", StringComparison.InvariantCultureIgnoreCase))
                {
                    // Hides first, then recomputes. With a login attribute, the final state is
                    // login and not service; for example, nosync with login true and service false
                    // ends shown. With no login attribute, the entry stays hidden.
                    ShowUserManagementInStatusBar(false);
                    SetUserManagementInStatusBarVisibility(this, _isLoginSuccessfulAttribute);
                }
            }
        }

        #endregion

    }
}
