using CommonDtmInterfaces;
using CommonDtmInterfaces.ErrorHandling;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Mixed;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using PluginsKernel.Logger;

namespace CommonDtmComponent.DtmOperations
{
    /// <summary>
    /// Handler class which Handles the Parameters Range
    /// </summary>
    public class DtmParameterRangeHandler : IDtmParameterRangeHandler
    {
        private IBaseHandlerManager _baseHandlerMgr;

        /// <summary>
        /// /// Initializes the device parameter 
        /// </summary>
        /// <param name="baseHandlerManager"></param>
        public DtmParameterRangeHandler(IBaseHandlerManager baseHandlerManager)
        {
            _baseHandlerMgr = baseHandlerManager;
        }

        /// <summary>
        /// Initializes the handler
        /// </summary>
        public void InitializeHandler()
        {

        }

        /// <summary>
        /// Releases the handler
        /// </summary>
        public void ReleaseHandler()
        {

        }

        /// <summary>
        /// Updates the parameters range
        /// </summary>
        /// <param name="deviceParameter"> The device parameter</param>
        public void UpdateParametersRange(DeviceParameter deviceParameter)
        {
            try
            {
                string parameterId = GetParameterId(deviceParameter);
                switch (_baseHandlerMgr.DtmInterpreter.GetParameterType(parameterId))
                {
                    case DtmParameter.EnumType.Integer:
                        UpdateForSimpleParameter(deviceParameter);
                        break;
                    case DtmParameter.EnumType.Mixte:
                        UpdateForMixedParameter(deviceParameter);
                        break;
                    case DtmParameter.EnumType.Enum:
                    case DtmParameter.EnumType.Bitfield:
                        UpdateForEnumParameter(deviceParameter);
                        break;
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                _baseHandlerMgr.LoggerError(LogHandler.ErrorLogHandlerConstants.ERROR_LOG_MESSAGE_FORMAT, ex);
#endif
            }
        }

        /// <summary>
        /// Updates the range checked attribute.
        /// </summary>
        /// <param name="isEnable">if set to <c>true</c> [enable]. value to control attribute should be checked when updating its value</param>
        public void UpdateRangeCheckedAttribute(bool isEnable)
        {
            try
            {
                foreach (KeyValuePair<string, IParameter> value in _baseHandlerMgr.DtmParameterHandler.DicoParamByMnemo)
                {
                    IAttribute valueAttribute = value.Value.GetAttribute("Value");
                    if (valueAttribute?.Range != null)
                    {
                        valueAttribute.Range.CheckRangeEnabled = isEnable;
                        if (valueAttribute is AbstractMixedAttribute mixedAttribute)
                        {
                            mixedAttribute.NumericAttributeCheckRangeChecked = isEnable;
                        }
                    }
                }
            }
            catch (Exception ex)
            {
#if DEBUG
                _baseHandlerMgr.LoggerError(LogHandler.ErrorLogHandlerConstants.ERROR_LOG_MESSAGE_FORMAT, ex);
#endif
                throw;
            }
        }

        /// <summary>
        /// Gets the parameter identifier
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        private string GetParameterId(IParameter parameter)
        {
            string parameterId = parameter.Id;
            if (parameter is DeviceParameter deviceParameter && deviceParameter.HasLinkedAttributes())
            {
                parameterId = deviceParameter.Mnemo;
            }
            return parameterId;
        }

        /// <summary>
        /// Updates the parameter range for simple parameter
        /// </summary>
        /// <param name="parameter">Parameter</param>
        private void UpdateForSimpleParameter(IParameter parameter)
        {
            string parameterId = GetParameterId(parameter);
            string rangeMax = _baseHandlerMgr.DtmParameterMaxValueHandler.GetValue(parameterId).ToString(CultureInfo.InvariantCulture);
            string rangeMin = _baseHandlerMgr.DtmParameterMinValueHandler.GetValue(parameterId).ToString(CultureInfo.InvariantCulture);
            
            IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");
            if (valueAttribute != null)
            {
                StringBuilder stringBuilder = new StringBuilder();
                stringBuilder.Append("+[");
                stringBuilder.Append(rangeMin);
                stringBuilder.Append(";");
                stringBuilder.Append(rangeMax);
                stringBuilder.Append("]");
                valueAttribute.UpdateRange(stringBuilder.ToString());
            }
        }

        /// <summary>
        /// Updates the parameter range for mixed parameter
        /// </summary>
        /// <param name="parameter">Parameter</param>
        private void UpdateForMixedParameter(IParameter parameter)
        {
            string parameterId = GetParameterId(parameter);
            string rangeMax = _baseHandlerMgr.DtmParameterMaxValueHandler.GetValue(parameterId).ToString(CultureInfo.InvariantCulture);
            string rangeMin = _baseHandlerMgr.DtmParameterMinValueHandler.GetValue(parameterId).ToString(CultureInfo.InvariantCulture);
            IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");
            string rangeValue = "+[0;255]";
            StringBuilder rangeBuilder = new StringBuilder("+{");
            if (valueAttribute != null)
            {
                StringBuilder mixedRange = new StringBuilder();
                mixedRange.Append("+[");
                mixedRange.Append(rangeMin);
                mixedRange.Append(";");
                mixedRange.Append(rangeMax);
                mixedRange.Append("]");
                rangeValue = mixedRange.ToString();
            }
            foreach (string item in _baseHandlerMgr.DtmInterpreter.GetParameterPossibleValues(parameterId).Keys)
            {
                if (rangeBuilder.Length > 2)
                {
                    rangeBuilder.Append("§");
                }
                rangeBuilder.Append(item);
            }
            rangeBuilder.Append("}");
            if (valueAttribute != null)
            {
                valueAttribute.UpdateRange(rangeValue + rangeBuilder.ToString());
            }
        }

        /// <summary>
        /// Update for enum parameter
        /// </summary>
        /// <param name="parameter">Parameter</param>
        private void UpdateForEnumParameter(IParameter parameter)
        {
            string parameterId = GetParameterId(parameter);

            IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");
            StringBuilder rangeBuilder = new StringBuilder("+{");
            foreach (string item in _baseHandlerMgr.DtmInterpreter.GetParameterPossibleValues(parameterId).Keys)
            {
                if (rangeBuilder.Length > 2)
                {
                    rangeBuilder.Append("§");
                }
                rangeBuilder.Append(item);
            }
            rangeBuilder.Append("}");
            if (valueAttribute != null)
            {
                valueAttribute.UpdateRange(rangeBuilder.ToString());
            }
            if (parameter.GetAttribute("RangeChanged") is BooleanAttribute rangeChangedAttribute)
            {
                bool rangeChanged = rangeChangedAttribute.AsBoolean();
                rangeChangedAttribute.ChangeFrom(this, !rangeChanged);
            }
        }
    }
}
