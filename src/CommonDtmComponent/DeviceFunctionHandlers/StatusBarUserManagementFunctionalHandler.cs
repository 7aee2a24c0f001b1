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
    public class StatusBarUserManagementFunctionalHandler : BaseDeviceFunctionsHandler
    {
        private readonly SystemDeviceBrick _systemDeviceBrickInstance;
        private readonly ParametersManagerBrick _environmentPm;
        private readonly IAttribute _isStatusBarUserManagementVisible;
        private IAttribute _isSynchronization;
        private IAttribute _serviceAuthenticator;
        private IAttribute _dtmViewVisibilityAttribute;
        private IAttribute _isLoginSuccessfulAttribute;
        private readonly IDeviceBrick _deviceBrick;
        private IKernel KernelInstance;
        private IParametersManagerPort _extraDataParameterModel;

        public StatusBarUserManagementFunctionalHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager)
            : base(baseFunctionHandlerManager)
        {
            if (baseFunctionHandlerManager != null)
            {
                _deviceBrick = baseFunctionHandlerManager.GetDtmDeviceBrick();
                if (baseFunctionHandlerManager.KernelInstance != null)
                {
                    KernelInstance = baseFunctionHandlerManager.KernelInstance;
                    DeviceBrick deviceBrick =
                        KernelInstance.ElementsProvider.GetElement<DeviceBrick>(KernelInstance.DomainId +
                            "#DEV#Drive#DeviceModule.DD.Device");
                    _systemDeviceBrickInstance =
                        KernelInstance.ElementsProvider.GetElement<DeviceBrick>(
                            KernelInstance.DomainId +
                            "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") as SystemDeviceBrick;
                    _environmentPm =
                        deviceBrick?
                            .Kernel
                            .ElementsProvider
                            .GetElement<ParametersManagerBrick>(deviceBrick?.Kernel.DomainId +
                                                                "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                    _isStatusBarUserManagementVisible =
                        _environmentPm?.GetElement("MDL#Environment|CFG#ShowStatusBarUserManagement|ATB#ShouldShowStatusBarUserManagement") as
                            IAttribute;
                }
            }
        }


        public override void UpdateFunctionsOnAllowModification(bool isAllowModification)
        {
            try
            {
                SetUserManagementInStatusBarVisibility(this, _isLoginSuccessfulAttribute);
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

        public override void InitializeHandler()
        {
            try
            {
                if (_isStatusBarUserManagementVisible != null)
                {
                    _extraDataParameterModel = KernelInstance.ElementsProvider.GetElement<ParametersManagerBrick>(
                        KernelInstance.DomainId +
                        "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel").parameterManagerPort;
                    if (_extraDataParameterModel != null)
                    {
                        ReleaseHandler();

                        _dtmViewVisibilityAttribute = _extraDataParameterModel.GetAttribute(
                            "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#DtmGuiVisible");
                        if (_dtmViewVisibilityAttribute != null)
                        {
                            _dtmViewVisibilityAttribute.ValueChanged += DtmViewVisibilityValueAttributeChanged;
                        }

                        _isSynchronization = _extraDataParameterModel?.GetAttribute(
                            "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value");
                        if (_isSynchronization != null)
                        {
                            _isSynchronization.ValueChanged += SynchronizationValueChanged;
                        }

                        _serviceAuthenticator = _extraDataParameterModel?.GetAttribute(
                            "MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value");
                        if (_serviceAuthenticator != null)
                        {
                            _serviceAuthenticator.ValueChanged += ServiceAuthenticatorValueChanged;
                        }

                        _isLoginSuccessfulAttribute = _extraDataParameterModel.GetAttribute(
                            "MDL#Environment|CFG#AdditionnalStates|CFG#ProtectionStates|ATB#IsLoginSuccessful");
                        if (_isLoginSuccessfulAttribute != null)
                        {
                            _isLoginSuccessfulAttribute.ValueChanged +=
                                SetUserManagementInStatusBarVisibility;
                            SetUserManagementInStatusBarVisibility(this, _isLoginSuccessfulAttribute);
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

        public override void ReleaseHandler()
        {
            try
            {

                if (_dtmViewVisibilityAttribute != null)
                {
                    _dtmViewVisibilityAttribute.ValueChanged -= DtmViewVisibilityValueAttributeChanged;
                }

                if (_isSynchronization != null)
                {
                    _isSynchronization.ValueChanged -= SynchronizationValueChanged;
                }

                if (_serviceAuthenticator != null)
                {
                    _serviceAuthenticator.ValueChanged -= ServiceAuthenticatorValueChanged;
                }

                if (_isLoginSuccessfulAttribute != null)
                {
                    _isLoginSuccessfulAttribute.ValueChanged -=
                        SetUserManagementInStatusBarVisibility;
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

        private void SetUserManagementInStatusBarVisibility(object sender, IAttribute attribute)
        {
            if (attribute != null)
            {
                ShowUserManagementInStatusBar(attribute.AsBoolean() && !IsServiceUser());
            }
        }

        private bool IsServiceUser()
        {
            bool isServiceUser = false;
            if (_serviceAuthenticator != null && _serviceAuthenticator.AsBoolean())
            {
                isServiceUser = _serviceAuthenticator.AsBoolean();
            }

            return isServiceUser;
        }

        private void ShowUserManagementInStatusBar(bool statusBarState)
        {
            if (_isStatusBarUserManagementVisible != null)
            {
                _isStatusBarUserManagementVisible.ChangeFrom(this, statusBarState);
            }
        }

        private void DtmViewVisibilityValueAttributeChanged(object sender, IAttribute attribute)
        {
            {
                var str = attribute?.AsString();
                if (_synchronizationAttribute == null)
                {
                    _synchronizationAttribute = GetAttributeFromExtraDataPm(
                        "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DtmSynchronized|ATB#value");
                }

                if (_synchronizationAttribute != null && (_synchronizationAttribute.AsString()
                        .Equals("YES", StringComparison.InvariantCultureIgnoreCase) ||
                                                          _synchronizationAttribute.AsString()
                                                              .Equals("SYNC", StringComparison.InvariantCultureIgnoreCase) ||
                                                          _synchronizationAttribute.AsString()
                                                              .Equals("NOSYNC", StringComparison.InvariantCultureIgnoreCase)))
                {
                    ShowUserManagementInStatusBar(false);
                    SetUserManagementInStatusBarVisibility(this, _isLoginSuccessfulAttribute);
                }
            }
        }

        private void SynchronizationValueChanged(object sender, IAttribute attribute)
        {
            {
                var str = attribute?.AsString();
                if (str != null && str.Equals("YES"))
                {
                    if (_environmentPm?.GetElement("MDL#Environment|CFG#ApplicativeStates|PRM#IsServiceAuthenticate_State|ATB#value") as
                            IAttribute is IAttribute attr &&
                        attr.AsBoolean())
                    {
                        ShowUserManagementInStatusBar(false);
                    }
                }
            }
        }

        private void ServiceAuthenticatorValueChanged(object sender, IAttribute attribute)
        {
            if (attribute != null && attribute.AsBoolean() && _isSynchronization != null && (_isSynchronization.AsString()
                .Equals("YES", StringComparison.InvariantCultureIgnoreCase) ||
                                                               _isSynchronization.AsString()
                                                                   .Equals("SYNC", StringComparison.InvariantCultureIgnoreCase) ||
                                                               _isSynchronization.AsString()
                                                                   .Equals("NOSYNC", StringComparison.InvariantCultureIgnoreCase)))
            {
                ShowUserManagementInStatusBar(false);
            }
        }
    }
}
