using System;
using CommonDtmInterfaces;
using CommonDtmInterfaces.ErrorHandling;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using PluginsKernel.Logger;

namespace CommonDtmComponent.DtmOperations
{
    /// <summary>
    /// Handler class which allows to execute identification parameter operation.
    /// </summary>
    public abstract class DtmIdentificationParameterHandler : IDtmIdentificationParameterHandler
    {
        private IParameter _driveIdentificationParam;
        private IParameter _driveCurrentIdentificationParam;
        private const string TopologyModel = "Topology";
        private const string SystemTempConfiguration = "System_Temp";
        private const string SystemCurrentConfiguration = "System_Current";
        private const string DriveTempSubConfiguration = "Drive_Temp";
        private const string DriveCurrentSubConfiguration = "Drive_Current";
        private const string DriveIdentificationParameter = "Drive_Identification";
        private const string PntProtocol = "PNT";
        private  IBaseHandlerManager _baseHandlerManagerInstance;

        /// <summary>
        /// Initializes a new instance of the <see cref="DtmIdentificationParameterHandler"/> class.
        /// </summary>
        /// <param name="baseHandlerManager"></param>
        protected DtmIdentificationParameterHandler(IBaseHandlerManager baseHandlerManager)
        {
            _baseHandlerManagerInstance = baseHandlerManager;
        }

        /// <summary>
        /// Initializes the handler
        /// </summary>
        public void InitializeHandler()
        {
            if (_driveIdentificationParam == null || _driveCurrentIdentificationParam == null)
            {
                IModel topologyModel = _baseHandlerManagerInstance.GetSystemDeviceParameterManagerPort()?.GetModel(TopologyModel);
                _driveIdentificationParam = topologyModel?.GetConfiguration(SystemTempConfiguration)?.GetSubConfiguration(DriveTempSubConfiguration)?.GetParameter(DriveIdentificationParameter);
                _driveCurrentIdentificationParam = topologyModel?.GetConfiguration(SystemCurrentConfiguration)?.GetSubConfiguration(DriveCurrentSubConfiguration)?.GetParameter(DriveIdentificationParameter);
            }
        }

        /// <summary>
        /// Releases the handler.
        /// </summary>
        public void ReleaseHandler()
        {
            _driveIdentificationParam = null;
            _driveCurrentIdentificationParam = null;
            _baseHandlerManagerInstance = null;
        }

        /// <summary>
        /// returns the current value of given parameter code.
        /// </summary>
        /// <param name="paramCode">Param Code</param>
        /// <returns></returns>
        public ushort GetCurrentIdentificationValue(string paramCode)
        {
            ushort value = 0;
            try
            {
                IAttribute currentIdentificationAttribute = _driveCurrentIdentificationParam?.GetAttribute(paramCode);
                if (currentIdentificationAttribute != null)
                {
                    ushort.TryParse(currentIdentificationAttribute.AsString(), out value);
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                _baseHandlerManagerInstance.LoggerError(LogHandler.ErrorLogHandlerConstants.ERROR_LOG_MESSAGE_FORMAT, ex);
#endif
            }
            return value;
        }

        /// <summary>
        /// returns the value of given parameter code.
        /// </summary>
        /// <param name="paramCode">Param Code</param>
        /// <returns></returns>
        public ushort GetValue(string paramCode)
        {
            ushort value = 0;
            try
            {
                IAttribute identificationAttribute = _driveIdentificationParam?.GetAttribute(paramCode);
                if (identificationAttribute != null)
                {
                    ushort.TryParse(identificationAttribute.AsString(), out value);
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                _baseHandlerManagerInstance.LoggerError(LogHandler.ErrorLogHandlerConstants.ERROR_LOG_MESSAGE_FORMAT, ex);
#endif
            }
            return value;
        }

        /// <summary>
        /// sets the Communication frame size
        /// </summary>
        /// <param name="identificationAttr">Parameter value</param>
        public void SetCommunicationFrameSize(IAttribute identificationAttr)
        {
            try
            {
                DeviceBrick deviceBrick = _baseHandlerManagerInstance.GetDtmDeviceBrick() as DeviceBrick;
                if (deviceBrick != null)
                {
                    if (identificationAttr.AsString() == PntProtocol)
                    {
                        deviceBrick.ProtocolsManager.SetCommunicationFrameSizeReduced(true);
                    }
                    else
                    {
                        deviceBrick.ProtocolManager.SetCommunicationFrameSizeReduced(false);
                    }
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                _baseHandlerManagerInstance.LoggerError(LogHandler.ErrorLogHandlerConstants.ERROR_LOG_MESSAGE_FORMAT, ex);
#endif
            }
        }

        /// <summary>
        /// Returns the Firmware version information from  drive commercial reference
        /// </summary>
        /// <param name="vgpValue">Value Group Parameter value</param>
        /// <returns>Firmware version information</returns>
        public string GetFirmwareVersionInformation(string vgpValue)
        {
            string firmwareVersionInformation = string.Empty;
            try
            {
                IAttribute vgpAttribute = _driveIdentificationParam?.GetAttribute(vgpValue);
                if (vgpAttribute != null)
                {
                    firmwareVersionInformation = vgpAttribute.AsString();
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                _baseHandlerManagerInstance.LoggerError(LogHandler.ErrorLogHandlerConstants.ERROR_LOG_MESSAGE_FORMAT, ex);
#endif
            }
            return firmwareVersionInformation;
        }


        /// <summary>
        /// Updates the identification parameters.
        /// </summary>
        /// <param name="onlyReferenceChanged">Set to true when updated identification param due to reference change else false </param>
        public abstract void UpdateIdentificationParameters(bool onlyReferenceChanged = false);

    }
}
