/*
 * Reacts to the IsServiceAuthenticate_State attribute by starting or ending a secure connection
 * through SecureConnectManagerService. When the value becomes true on a device synchronized as
 * "YES", with the service registered and initialized, it disconnects if a handshake is already
 * done and connects otherwise. When the value becomes false it disconnects and requests a
 * visibility change of ServicesTabPage to false. The subscription is made before base
 * initialization and removed before base release.
 */
using System;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicParameterManager.FunctionHandlers
{
    public class ServiceAuthenticatorHandler : DeviceFunctionsHandler
    {
        private IAttribute _serviceAuthenticator;
        private const string IsHandshakeDoneAttributePath = "MDL#Environment|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#IsHandshakeDone";
        private readonly string _serviceAuthenticatorAtbPath = "MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value";
        private readonly string secureConnectManagerService = "SecureConnectManagerService";

        public ServiceAuthenticatorHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
        }
        
        public override void InitializeHandler()
        {
            try
            {
                _serviceAuthenticator = GetExtraDataParameterManagerPort()?.GetAttribute(_serviceAuthenticatorAtbPath);
                if (_serviceAuthenticator != null)
                {
                    _serviceAuthenticator.ValueChanged += ServiceAuthenticatorValueChanged;
                }
                base.InitializeHandler();
            }
            catch (Exception ex)
            {
            }
        }
        
        public override void ReleaseHandler()
        {
            try
            {
                if (_serviceAuthenticator != null)
                {
                    _serviceAuthenticator.ValueChanged -= ServiceAuthenticatorValueChanged;
                }
                base.ReleaseHandler();
            }
            catch (Exception ex)
            {
            }
        }
        
        private void ServiceAuthenticatorValueChanged(object sender, IAttribute attribute)
        {
            try
            {
                // The handshake attribute is looked up again on every change instead of being
                // cached.
                IAttribute isHandshakeDoneAtb = GetExtraDataParameterManagerPort()?.GetAttribute(IsHandshakeDoneAttributePath);
                if (attribute != null && attribute.AsBoolean())
                {
                    // The conditions short-circuit in order, so InitInternalService runs only
                    // after the synchronization is "YES" and SynchronousServiceRegistered returns
                    // true.
                    if (SynchronizationAttribute != null && SynchronizationAttribute.AsString() == "YES"
                                                         && Kernel.ServicesManager.SynchronousServiceRegistered(secureConnectManagerService)
                                                         && Kernel.ServicesManager.InitInternalService(secureConnectManagerService))
                    {
                        // A completed handshake turns a true value into a disconnect rather than a
                        // second connect. A connect is attempted only when the system device is a
                        // SystemDeviceBrick.
                        if (isHandshakeDoneAtb != null && isHandshakeDoneAtb.AsBoolean())
                        {
                            ExecuteSecureDisconnectService();
                        }
                        else if (GetSystemDevice() is SystemDeviceBrick)
                        {
                            Kernel.ServicesManager.ExecuteInternalService(secureConnectManagerService);
                        }
                    }
                }
                else
                {
                    // A false value or a null attribute requests a disconnect even when no
                    // handshake was done.
                    ExecuteSecureDisconnectService();
                    Kernel.ServicesManager?.ExecuteInternalService("DeviceView.TabsPanel.ChangeVisibilityOfTab", "DEV#Drive$DEV#Services", "ServicesTabPage", false);
                }
            }
            catch (Exception ex)
            {
            }
        }
        
        private void ExecuteSecureDisconnectService()
        {
            // A null Kernel or ServicesManager skips the request.
            if (Kernel != null)
            {
                Kernel.ServicesManager?.ExecuteInternalService(secureConnectManagerService, "SecureDisconnect");
            }
        }
        
        /// <summary>
        /// Left empty, so the allow-modification flag does not affect this handler's functions.
        /// </summary>
        protected override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
        }
    }
}
