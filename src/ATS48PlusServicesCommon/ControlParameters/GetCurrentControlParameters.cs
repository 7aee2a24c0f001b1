/*
 * Service that builds the control-parameter XML from the Ethernet option configuration held in RAM
 * and stores it in the environment's applicative-state attribute. The constructor builds both
 * handlers on the root system brick. ExecuteService returns the XML in a one-element array, or an
 * empty string when any step finds nothing.
 */
using ArchitectureLayer.Services;
using ArchitectureLayer.Architecture.Attributes;
using CommonDtmShared.Common;
using CommonDtmShared.Ethernet;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ParametersManager.Valorizations.Attributes;
using System;

namespace ATS48PlusServicesCommon.ControlParameters
{
    /// <summary>
    /// Goal:get control By applicative state  parameters to save.
    /// </summary>
    [DefaultService(true)]
    internal class GetCurrentControlParameters : InputService
    {
        #region Constructor

        /// <summary>
        /// The handlers depend on GetRootDevice returning a SystemDeviceBrick; for any other root,
        /// both are built with null.
        /// </summary>
        public GetCurrentControlParameters(DeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            this.deviceBrick = serviceOwner;
            this.systemDeviceBrick = this.deviceBrick.GetRootDevice() as SystemDeviceBrick;
            this.etherNetInfoHandlerObject = new EthernetInfoHandler(this.systemDeviceBrick);
            this.advanceEthernetDataHandler = new AdvanceEthernetDataHandler(this.systemDeviceBrick);
        }

        #endregion
       
        #region Overridden Methods

        /// <summary>
        /// Parameters and results pass through unchanged.
        /// </summary>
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
            object[] result = new[] { string.Empty };
            // A result needs every condition: an option card, a RAM configuration, Ethernet info
            // from the project, non-empty XML and the attribute.
            if (null != advanceEthernetDataHandler && advanceEthernetDataHandler.IsEthernetOptionCardPresent())
            {
                if (null != this.advanceEthernetDataHandler && null != this.advanceEthernetDataHandler.RamConfiguration)
                {
                    EthernetInfo ethernetInfoObject = this.etherNetInfoHandlerObject?.GetOptionEthernetInfoFromProject(this.advanceEthernetDataHandler.RamConfiguration);
                    if (null != ethernetInfoObject)
                    {
                        string controlParamXML = this.advanceEthernetDataHandler.BuildControlParametersXml(ethernetInfoObject);
                        if (!string.IsNullOrEmpty(controlParamXML))
                        { 
                            IAttribute currentDeviceControlParamAttribute = this.advanceEthernetDataHandler?.EnvironmentPmBrick?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ControlParameters") as IAttribute;
                            if (null != currentDeviceControlParamAttribute)
                            {
                                //to make the blank on save by setting and forcing the data changed to true
                                if (!this.kernel.ServicesManager.IsRunning("ExecuteFactorySettingService"))
                                {
                                    currentDeviceControlParamAttribute.ChangeFrom(this, controlParamXML, true);
                                }
                                result = new[] { controlParamXML };                               
                            }
                        }                        
                    }
                }
            }
            return result;
        }
        #endregion

        #region Private Members

        private const string ServiceId = "GetCurrentControlParameters";
        private readonly IDeviceBrick deviceBrick;
        private readonly SystemDeviceBrick systemDeviceBrick;
        private readonly EthernetInfoHandler etherNetInfoHandlerObject;
        private readonly AdvanceEthernetDataHandler advanceEthernetDataHandler;
        #endregion       
    }
}
