/*
 * Service that applies saved control-parameter XML back onto the parameter model through the
 * Ethernet data handler.
 */
using ArchitectureLayer.Services;
using System.Collections.Generic;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using ParametersManager.Valorizations.Attributes;

namespace ATS48PlusServicesCommon.ControlParameters
{
    /// <summary>
    /// Goal:reset control By applicative state parameters to saved.
    /// </summary>
    internal class SetCurrentControlParameters : InputService
    {
        #region Constructor

        public SetCurrentControlParameters(DeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            // Unlike the getter, the handler is built on the owning brick itself, not on the root
            // system brick.
            this.advanceEthernetDataHandler = new AdvanceEthernetDataHandler(serviceOwner);
        }

        #endregion
       
        #region Overridden Methods

        protected override object[] DecodeParameters(object[] parameters)
        {
            return parameters;
        }

        protected override object[] EncodeResult(object[] parameters)
        {
            return parameters; 
        }

        /// <summary>
        /// The XML comes from the first argument when it is a string, otherwise from the stored
        /// ControlParameters attribute; e.g. no arguments and an empty attribute change nothing. A
        /// single true is returned in every case.
        /// </summary>
        protected override object[] ExecuteService(object[] parameters)
        {
            Dictionary<string, string> readedControlParameterDic = null;
            string controlParamXml = null;
            if (null != parameters && parameters.Length>0 && parameters[0] is string)
            {
                controlParamXml = parameters[0].ToString();
            }
            else
            {
                IAttribute currentDeviceControlParamAttribute = this.advanceEthernetDataHandler?.EnvironmentPmBrick?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ControlParameters") as IAttribute;
                if (null != currentDeviceControlParamAttribute && !(string.IsNullOrEmpty(currentDeviceControlParamAttribute.AsString())))
                {
                    controlParamXml = currentDeviceControlParamAttribute.AsString();
                }
            }
            if (!(string.IsNullOrEmpty(controlParamXml)) )
            {
                readedControlParameterDic = this.advanceEthernetDataHandler.ReadControlParameters(controlParamXml);
                this.advanceEthernetDataHandler.UpdateParameterModel(readedControlParameterDic);
            }
            return new object[] { true };
        }

        #endregion

        #region Private Members

        private const string ServiceId = "SetCurrentControlParameters";
      
        private readonly AdvanceEthernetDataHandler advanceEthernetDataHandler;

        #endregion       
    }
}
