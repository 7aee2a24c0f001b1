using System;
using System.Collections.Generic;
using System.Diagnostics;
using ArchitectureLayer.Architecture;
using CommonDtmInterfaces;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.DeviceFunctionHandlers
{
    public class AutotuneFunctionHandler : BaseDeviceFunctionsHandler
    {
        private const string MotorRunningAttributePath =
            "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#MotorRunning|ATB#value";

        private const string ConnexionStatusAttributePath =
            "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#ConnexionStatus|ATB#value";

        private const string StateConnectedAttributePath =
            "MDL#Environment|CFG#ATVCommandState|PRM#State_IsConnected|ATB#command.state";

        private IAttribute _isMotorRunning;
        private IAttribute _isStateConnected;
        private IAttribute _connexionAttribute;
        private IKernel KernelInstance;
        private readonly IDeviceBrick _deviceBrick;
        private IAttribute isDeviceInFault;

        public AutotuneFunctionHandler(IBaseFunctionHandlerManager baseFunctionHandlerManager) : base(
            baseFunctionHandlerManager)
        {
            if (baseFunctionHandlerManager != null)
            {
                _deviceBrick = baseFunctionHandlerManager.GetDtmDeviceBrick();
                if (baseFunctionHandlerManager.KernelInstance != null)
                {
                    KernelInstance = baseFunctionHandlerManager.KernelInstance;
                }
            }
        }

        public override void InitializeHandler()
        {
            try
            {
                base.InitializeHandler();
                SetFunctionList(new List<string> {"AutotuneApply", "AutotuneErase"});
                _isStateConnected = GetAttributeFromExtraDataPm(StateConnectedAttributePath);
                _connexionAttribute = GetAttributeFromExtraDataPm(ConnexionStatusAttributePath);
                _isMotorRunning = GetAttributeFromExtraDataPm(MotorRunningAttributePath);
                isDeviceInFault = IsDeviceInFault();
                SubscribeToValueChanged(_isStateConnected);
                SubscribeToValueChanged(_connexionAttribute);
                SubscribeToValueChanged(_isMotorRunning);
                if (isDeviceInFault != null)
                {
                    isDeviceInFault.ValueChanged += SetAutotuneDeviceMenuVisibilityWhenDeviceIsInFault;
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

        public override void ReleaseHandler()
        {
            try
            {
                UnsubscribeFromValueChanged(_isStateConnected);
                UnsubscribeFromValueChanged(_connexionAttribute);
                UnsubscribeFromValueChanged(_isMotorRunning);
                base.ReleaseHandler();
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

        private void SetAutotuneDeviceMenuVisibility(object sender, IAttribute attribute)
        {
            if (string.Equals(_connexionAttribute?.AsString(), "ONLINE", StringComparison.InvariantCultureIgnoreCase))
            {
                if (string.Equals(_isStateConnected?.AsString(), "True", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (string.Equals(_isMotorRunning?.AsString(), "False", StringComparison.InvariantCultureIgnoreCase)
                        && !string.Equals(isDeviceInFault?.AsString(), "FLT", StringComparison.InvariantCultureIgnoreCase))
                    {
                        EnableFunctions();
                        return;
                    }
                }
            }

            DisableFunctions();
        }

        private void SetAutotuneDeviceMenuVisibilityWhenDeviceIsInFault(object sender, IAttribute attribute)
        {
            if (string.Equals(_connexionAttribute?.AsString(), "ONLINE", StringComparison.InvariantCultureIgnoreCase))
            {
                if (string.Equals(_isStateConnected?.AsString(), "True", StringComparison.InvariantCultureIgnoreCase))
                {
                    if (string.Equals(isDeviceInFault?.AsString(), "FLT", StringComparison.InvariantCultureIgnoreCase))
                    {
                        DisableFunctions();
                        return;
                    }
                }
            }

            SetAutotuneDeviceMenuVisibility(sender, attribute);
        }

        private void SubscribeToValueChanged(IAttribute attribute)
        {
            if (attribute != null)
            {
                attribute.ValueChanged += SetAutotuneDeviceMenuVisibility;
            }
        }

        private void UnsubscribeFromValueChanged(IAttribute attribute)
        {
            if (attribute != null)
            {
                attribute.ValueChanged -= SetAutotuneDeviceMenuVisibility;
            }
        }

        private IAttribute IsDeviceInFault()
        {
            IAttribute tryFaultAttribute = null;
            var _deviceParameterModel =
                KernelInstance?.ElementsProvider?.GetElement<ParametersManagerBrick>(KernelInstance.DomainId +
                                                                                     "#DEV#Drive#DeviceModule.CD.ParameterModel");
            if (_deviceParameterModel != null)
            {
                IParameter deviceStatusParameter = _deviceParameterModel
                    .GetModel("DeviceParameters")
                    .GetConfiguration("RAM")
                    ?.GetParameter("HMIS");
                tryFaultAttribute = deviceStatusParameter?.GetAttribute("Value");
            }

            return tryFaultAttribute;
        }
    }
}
