/*
 * Applies control parameters, parsed by AdvancedEthernetDataInfoHandler.ReadControlParameters, to
 * the device parameter models. The text comes from the first argument when it is a string,
 * otherwise from the ControlParameters attribute that GetCurrentControlParameters writes. The
 * option-card handler is updated only when its card is present; the embedded handler is always
 * updated.
 */
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture;
using System;
using CommonDtmServices.ControlParameters.Handlers;
using ParametersManager.Valorizations.Attributes;
using CommonDtmShared;
using CommonDtmShared.Common;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;

namespace CommonDtmServices
{
    internal class SetCurrentControlParameters : InputService
    {
        private const string ServiceId = "SetCurrentControlParameters";
        private const string ControlParametersPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ControlParameters";
        private readonly DeviceBrick systemBrick;

        public SetCurrentControlParameters(DeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            systemBrick = serviceOwner.GetRootDevice() as DeviceBrick;
        }

        protected override object[] DecodeParameters(object[] parameters)
        {
            return parameters;
        }

        protected override object[] EncodeResult(object[] parameters)
        {
            return parameters;
        }

        protected override object[] ExecuteService(object[] parameters)
        {
            // An argument that is not a string together with an empty stored attribute leaves this
            // null, and nothing is applied; the service still returns true. There is no try block,
            // so handler exceptions reach the caller.
            string parametersString = null;
            AdvancedEthernetDataInfoHandler advancedEthernetDataInfoHandler = new AdvancedEthernetDataInfoHandler(systemBrick as SystemDeviceBrick);

            if (parameters != null && parameters.Length > 0 && (parameters[0] is string))
            {
                parametersString = parameters[0].ToString();
            }
            else if (advancedEthernetDataInfoHandler.EnvironmentPmBrick?.GetElement(ControlParametersPath) is IAttribute dataUriAttr &&
                     !string.IsNullOrEmpty(dataUriAttr.AsString()))
            {
                parametersString = dataUriAttr.AsString();
            }

            if (!string.IsNullOrEmpty(parametersString))
            {
                var deviceParameters = advancedEthernetDataInfoHandler.ReadControlParameters(parametersString);

                bool isAdvancedEthernetOption = advancedEthernetDataInfoHandler.IsEthernetOptionCardPresent();
                if (isAdvancedEthernetOption)
                {
                    // Initialize runs before UpdateParameterModel on each handler.
                    advancedEthernetDataInfoHandler.Initialize();
                    advancedEthernetDataInfoHandler.UpdateParameterModel(deviceParameters);
                }

                var embeddedEthernetIpDataInfoHandler = new EmbeddedEthernetDataInfoHandler(systemBrick as SystemDeviceBrick);
                embeddedEthernetIpDataInfoHandler.Initialize();
                embeddedEthernetIpDataInfoHandler.UpdateParameterModel(deviceParameters);

                // Runs after the embedded update, so with kernel.IsControlInterfacePlus and an
                // option card, the embedded IP parameters just written end at their defaults.
                if (kernel.IsControlInterfacePlus && isAdvancedEthernetOption)
                {
                    embeddedEthernetIpDataInfoHandler.SetIpParametersToDefault();
                }
            }

            return new object[] { true };
        }

    }
}
