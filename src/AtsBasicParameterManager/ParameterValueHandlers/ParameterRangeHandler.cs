/*
 * Writes range strings into device parameters' Value attributes from the PS3 interpreter's limits
 * and possible values. It also switches range checking on or off for every parameter registered by
 * mnemo. UpdateParametersRange picks a builder by PS3 type. SIMPLE gets a numeric "+[min;max]"
 * range, INDEXED and BOOLEAN an enumerated "+{a§b}" list, and ATTCHECK both joined. Min and max
 * come from the GpHandler's minimum and maximum value handlers, which report 0 for unknown
 * parameters. Linked parameters are keyed by Mnemo, others by Id, and no lock is taken here.
 */
namespace AtsBasicParameterManager.ParameterValueHandlers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;
    using System.Text;

    using AtsBasicParameterManager.OperationHandlers;

    using CommonParameterTemplates;

    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Mixed;
    using ParametersManager.Valorizations.Parameters;
    using AtsBasicDtmModel;

    /// <summary>
    /// ParameterRangeHandler allows to handle the ranges for the parameter.
    /// </summary>
    public class ParameterRangeHandler
    {
        /// <summary>
        /// Source of the PS3 interpreter, the value handlers and the mnemo-to-parameter map; the
        /// constructor rejects null.
        /// </summary>
        private readonly GpHandler _gpHandlerObj;

        /// <summary>
        /// Initializes a new instance of the ParameterRangeHandler class.
        /// </summary>
        /// <param name="gpHandler">The gp handler object reference.</param>
        public ParameterRangeHandler(GpHandler gpHandler)
        {
            this._gpHandlerObj = gpHandler
                ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /// <summary>
        /// Updates the parameters range.
        /// </summary>
        /// <param name="deviceParameter">The device parameter reference.</param>
        public void UpdateParametersRange(DeviceParameter deviceParameter)
        {
            try
            {
                string paramId = this.GetParameterId(deviceParameter);

                // MANAGED and any other type match no case, so their range is left as it was;
                // exceptions are swallowed.
                AtlasParameter.EnumType parameterType = this._gpHandlerObj.Ps3Interpreter.GetParameterType(paramId);
                switch (parameterType)
                {
                    case AtlasParameter.EnumType.SIMPLE:
                        this.UpdateForSimpleParameter(deviceParameter);
                        break;
                    case AtlasParameter.EnumType.INDEXED:
                    case AtlasParameter.EnumType.BOOLEAN:
                        this.UpdateForEnumParameter(deviceParameter);
                        break;
                    case AtlasParameter.EnumType.ATTCHECK:
                        this.UpdateForMixedParameter(deviceParameter);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates CheckedRange attributes of each parameter.
        /// </summary>
        /// <param name="isEnable">if true, the CheckedRange attributes will be enable else will be disable.</param>
        internal void UpdateRangeCheckedAttribute(bool isEnable)
        {
            try
            {
                // Parameters without a Value attribute or without a range are skipped.
                foreach (KeyValuePair<string, IParameter> paramInfo in this._gpHandlerObj.DicoParamByMnemo)
                {
                    IAttribute attribute = paramInfo.Value.GetAttribute("Value");
                    if (attribute?.Range != null)
                    {
                        attribute.Range.CheckRangeEnabled = isEnable;
                        if (attribute is AbstractMixedAttribute mixedAttribute)
                        {
                            // Mixed attributes keep a separate check flag for their numeric part,
                            // set together with the range flag.
                            mixedAttribute.NumericAttributeCheckRangeChecked = isEnable;
                        }
                    }
                }
            }
            catch (Exception)
            {
                // Exceptions reach the caller, and parameters processed before the failure keep
                // the new setting.
                throw;
            }
        }

        /// <summary>
        /// Combines both forms, e.g. min 0, max 100 and keys A and B give "+[0;100]+{A§B}".
        /// </summary>
        private void UpdateForMixedParameter(IParameter parameter)
        {
            string paramId = this.GetParameterId(parameter);

            string maxValue = this._gpHandlerObj.ParamMaximumValueHandler.GetValue(paramId).ToString(CultureInfo.InvariantCulture);
            string minValue = this._gpHandlerObj.ParamMinimumValueHandler.GetValue(paramId).ToString(CultureInfo.InvariantCulture);

            IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");

            string numericRange = "+[0;255]";
            StringBuilder enumRange = new StringBuilder("+{");

            if (valueAttribute != null)
            {
                var rangeBuilder = new StringBuilder();
                rangeBuilder.Append("+[");
                rangeBuilder.Append(minValue);
                rangeBuilder.Append(";");
                rangeBuilder.Append(maxValue);
                rangeBuilder.Append("]");
                numericRange = rangeBuilder.ToString();
            }

            // Uses the mnemo-resolved paramId used for min and max, so linked parameters look up
            // possible values under the same key.
            foreach (var key in this._gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(paramId).Keys)
            {
                // A length above 2 means a key already follows "+{", so § only separates keys; no
                // keys gives "+{}".
                if (enumRange.Length > 2)
                {
                    enumRange.Append("§");
                }

                enumRange.Append(key);
            }

            enumRange.Append("}");

            // Nothing is written when the parameter has no Value attribute.
            valueAttribute?.UpdateRange(numericRange + enumRange.ToString());
        }

        private void UpdateForEnumParameter(IParameter parameter)
        {
            string paramId = this.GetParameterId(parameter);

            IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");

            var enumRange = new StringBuilder("+{");
            foreach (var key in this._gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(paramId).Keys)
            {
                if (enumRange.Length > 2)
                {
                    enumRange.Append("§");
                }

                enumRange.Append(key);
            }

            enumRange.Append("}");

            valueAttribute?.UpdateRange(enumRange.ToString());

            // After the range is written, a boolean attribute with this id is flipped, so each
            // call changes its value whatever it held. Parameters without it are skipped.
            if (parameter.GetAttribute("RangeChangedAttributeName") is BooleanAttribute rangeChangedAttribute)
            {
                var currentVal = rangeChangedAttribute.AsBoolean();
                rangeChangedAttribute.ChangeFrom(this, !currentVal, true);
            }
        }

        private void UpdateForSimpleParameter(IParameter parameter)
        {
            string paramId = this.GetParameterId(parameter);

            // Bounds are written in invariant culture, e.g. min -10 and max 50 give "+[-10;50]";
            // an unknown parameter gives "+[0;0]".
            string maxValue = this._gpHandlerObj.ParamMaximumValueHandler.GetValue(paramId).ToString(CultureInfo.InvariantCulture);
            string minValue = this._gpHandlerObj.ParamMinimumValueHandler.GetValue(paramId).ToString(CultureInfo.InvariantCulture);

            IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");
            if (valueAttribute != null)
            {
                var numericRange = new StringBuilder();
                numericRange.Append("+[");
                numericRange.Append(minValue);
                numericRange.Append(";");
                numericRange.Append(maxValue);
                numericRange.Append("]");
                valueAttribute.UpdateRange(numericRange.ToString());
            }
        }

        /// <summary>
        /// Only a DeviceParameter with linked attributes is keyed by Mnemo; every other parameter
        /// uses Id.
        /// </summary>
        private string GetParameterId(IParameter parameter)
        {
            string paramId = parameter.Id;
            if (parameter is DeviceParameter deviceParameter && deviceParameter.HasLinkedAttributes())
            {
                paramId = (parameter as DeviceParameter).Mnemo;
            }

            return paramId;
        }
    }
}
