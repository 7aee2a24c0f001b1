using CommonDtmInterfaces;
using CommonDtmInterfaces.ErrorHandling;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using PluginsKernel.Logger;
using System;
using System.Collections.Generic;

namespace CommonDtmComponent.DtmOperations
{
    /// <summary>
    /// Handler class to handle parameter's unit
    /// </summary>
    public class DtmParameterUnitHandler : IDtmParameterUnitHandler
    {
        private Dictionary<string, IParameter> _unitParameterById;
        private IBaseHandlerManager _baseHandlerManager;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="baseHandlerManager"></param>
        public DtmParameterUnitHandler(IBaseHandlerManager baseHandlerManager)
        {
            _baseHandlerManager = baseHandlerManager;
            _unitParameterById = new Dictionary<string, IParameter>();
        }

        /// <summary>
        /// Gets the unit's value from id
        /// </summary>
        /// <param name="unitId"></param>
        public string GetUnitValue(string unitId)
        {
            string unitValue = string.Empty;
            try
            {
                if (_unitParameterById != null && _unitParameterById.ContainsKey(unitId))
                {
                    IExtendedAttribute attribute = _unitParameterById[unitId]?.GetAttribute("ShortLabel");
                    if (attribute != null)
                    {
                        unitValue = attribute.AsString();
                    }
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                _baseHandlerManager.LoggerError(LogHandler.ErrorLogHandlerConstants.ERROR_LOG_MESSAGE_FORMAT, ex);
#endif
            }
            return unitValue;
        }

        /// <summary>
        /// Updates the parameter's unit 
        /// according to its attribute's unit id
        /// </summary>
        /// <param name="deviceParameter"></param>
        public void UpdateParameterUnit(DeviceParameter deviceParameter)
        {
            try
            {
                if (deviceParameter != null)
                {
                    string parameterId = deviceParameter.Id;
                    if (deviceParameter.HasLinkedAttributes())
                    {
                        parameterId = deviceParameter.Mnemo;
                    }
                    string unitId = _baseHandlerManager.DtmInterpreter.GetParameterUnitId(parameterId);
                    string unitValue = GetUnitValue(unitId);
                    if (!string.IsNullOrEmpty(unitValue))
                    {
                        deviceParameter.UnitLabel = unitValue;
                    }
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                _baseHandlerManager.LoggerError(LogHandler.ErrorLogHandlerConstants.ERROR_LOG_MESSAGE_FORMAT, ex);
#endif
            }
        }

        /// <summary>
        /// Initializes the handler
        /// </summary>
        public void InitializeHandler()
        {
            try
            {
                var configuration = _baseHandlerManager.GetParametersManagerBrick().GetModel("DeviceParameters")?.GetConfiguration("UNITS");
                if (configuration != null)
                {
                    foreach (IParameter unitParameter in configuration.GetParameters())
                    {
                        if (!_unitParameterById.ContainsKey(unitParameter.Id))
                        {
                            _unitParameterById.Add(unitParameter.Id, unitParameter);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                _baseHandlerManager.LoggerError(LogHandler.ErrorLogHandlerConstants.ERROR_LOG_MESSAGE_FORMAT, ex);
#endif
            }
        }

        /// <summary>
        /// Releases the handler
        /// </summary>
        public void ReleaseHandler()
        {
            _baseHandlerManager = null;
            _unitParameterById.Clear();
            _unitParameterById = null;
        }
    }
}
