using System;
using System.Diagnostics;
using ArchitectureLayer.Architecture;
using CommonDtmInterfaces;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    public class ServiceAuthenticatorHandler : BaseDeviceFunctionsHandler
    {
        private IAttribute _serviceAuthenticator;
        private IAttribute _activeTab;
        private IBaseFunctionHandlerManager _baseFunctionHandlerManager;
        private IKernel KernelInstance;
        private SystemDeviceBrick _systemDeviceBrickInstance;
        private ISystemDevice systemDevice;

        public ServiceAuthenticatorHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager) : base(
            baseFunctionHandlerManager)
        {
            if (baseFunctionHandlerManager != null)
            {
                _baseFunctionHandlerManager = baseFunctionHandlerManager;
                if (baseFunctionHandlerManager.KernelInstance != null)
                {
                    KernelInstance = baseFunctionHandlerManager.KernelInstance;
                    _systemDeviceBrickInstance =
                        KernelInstance.ElementsProvider.GetElement<DeviceBrick>(
                            KernelInstance.DomainId +
                            "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") as SystemDeviceBrick;
                }
            }
        }

        public override void InitializeHandler()
        {
            try
            {
                if (_baseFunctionHandlerManager != null)
                {
                    _activeTab = _baseFunctionHandlerManager.GetExtraDataParameterManagerPort()
                        ?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveTab");
                    if (_activeTab != null)
                    {
                        _activeTab.ValueChanged += ActiveTabValueChanged;
                    }

                    _serviceAuthenticator = _baseFunctionHandlerManager.GetExtraDataParameterManagerPort()
                        ?.GetAttribute("MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value");
                    if (_serviceAuthenticator != null)
                    {
                        _serviceAuthenticator.ValueChanged += ServiceAuthenticatorValueChanged;
                    }
                }

                base.InitializeHandler();
            }
            catch (Exception e)
            {
#if DEBUG
                StackTrace stackTrace = new StackTrace();
                KernelInstance.KernelLogger.DefaultLogger.Error(stackTrace.GetFrame(0).GetMethod().ReflectedType,
                    e.Message);
#endif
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

                if (_activeTab != null)
                {
                    _activeTab.ValueChanged -= ActiveTabValueChanged;
                }

                base.ReleaseHandler();
            }
            catch (Exception e)
            {
#if DEBUG
                StackTrace stackTrace = new StackTrace();
                KernelInstance.KernelLogger.DefaultLogger.Error(stackTrace.GetFrame(0).GetMethod().ReflectedType,
                    e.Message);
#endif
            }
        }

        private ISystemDevice GetSystemDevice()
        {
            return systemDevice ?? (systemDevice =
                       KernelInstance.ElementsProvider.GetElement<DeviceBrick>(KernelInstance.DomainId +
                                                                               "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") as
                           ISystemDevice);
        }

        private void ServiceAuthenticatorValueChanged(object sender, IAttribute attribute)
        {
            try
            {
                IAttribute handShakeAcquiredAttribute = _baseFunctionHandlerManager.GetExtraDataParameterManagerPort()
                    ?.GetAttribute("MDL#Environment|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#IsHandshakeDone");
                if (attribute != null && attribute.AsBoolean())
                {
                    if (SynchronizationAttribute != null &&
                        SynchronizationAttribute.AsString().Equals("YES") &&
                        KernelInstance.ServicesManager.SynchronousServiceRegistered("SecureConnectManagerService") &&
                        KernelInstance.ServicesManager.InitInternalService("SecureConnectManagerService"))
                    {
                        if (handShakeAcquiredAttribute != null && handShakeAcquiredAttribute.AsBoolean())
                        {
                            ExecuteSecureDisconnectService();
                        }
                        else
                        {
                            var deviceBrick = GetSystemDevice() as SystemDeviceBrick;
                            if (deviceBrick != null)
                            {
                                KernelInstance.ServicesManager.ExecuteInternalService(
                                    "SecureConnectManagerService");
                            }
                        }
                    }
                }
                else
                {
                    ExecuteSecureDisconnectService();
                    KernelInstance?.ServicesManager?.ExecuteInternalService(
                        "DeviceView.TabsPanel.ChangeVisibilityOfTab", "DEV#Drive$DEV#Services", "ServicesTabPage",
                        false);
                }
            }
            catch (Exception e)
            {
#if DEBUG
                var stackTrace = new StackTrace();
                KernelInstance.KernelLogger.DefaultLogger.Error(stackTrace.GetFrame(0).GetMethod().ReflectedType,
                    e.Message);
#endif
            }
        }

        private void ExecuteSecureDisconnectService()
        {
            if (KernelInstance != null)
            {
                KernelInstance.ServicesManager
                    ?.ExecuteInternalService("SecureConnectManagerService", "SecureDisconnect");
            }
        }

        private void ActiveTabValueChanged(object sender, IAttribute attribute)
        {
            try
            {
                if (SynchronizationAttribute != null && SynchronizationAttribute.AsString().Equals("YES"))
                {
                    if (attribute?.AsString() is string value && value.Equals("ServicesTabPage"))
                    {
                        if (GetSystemDevice() is SystemDeviceBrick brick &&
                            brick.SynchronousServiceExists("MonitoringSessionTimeOutService"))
                        {
                            brick.EndSynchronousDeviceService("MonitoringSessionTimeOutService");
                        }
                    }
                }
            }
            catch (Exception e)
            {
#if DEBUG
                StackTrace stackTrace = new StackTrace();
                KernelInstance.KernelLogger.DefaultLogger.Error(stackTrace.GetFrame(0).GetMethod().ReflectedType,
                    e.Message);
#endif
            }
        }
    }
}
