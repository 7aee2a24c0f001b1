namespace AtsOptimumParameterManager.ParameterValueHandlers
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Text;
    using AtsOptimumDtmModel;
    using AtsOptimumParameterManager.OperationHandlers;
    using CommonParameterTemplates;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Attributes.Mixed;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// The ATS parameter set Range handler.
    /// </summary>
    public class ParameterRangeHandler
    {
        /// <summary>
        /// The GpHandler object.
        /// </summary>
        private readonly GpHandler gpHandlerObj;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterRangeHandler" /> class.
        /// </summary>
        /// <param name="gpHandler">The GpHandler object.</param>
        public ParameterRangeHandler(GpHandler gpHandler)
        {
            this.gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /// <summary>
        /// Updates the range.
        /// </summary>
        /// <param name="deviceParameter">The device parameter.</param>
        public void UpdateParametersRange(DeviceParameter deviceParameter)
        {
            try
            {
                string paramId = this.GetParameterId(deviceParameter);
                // Types other than these four leave the range unchanged.
                switch (this.gpHandlerObj.Ps3Interpreter.GetParameterType(paramId))
                {
                    case AtlasParameter.EnumType.Numeric:
                        this.UpdateForSimpleParameter(deviceParameter);
                        break;

                    case AtlasParameter.EnumType.Mixed:
                        this.UpdateForMixedParameter(deviceParameter);
                        break;

                    // Change range of all Enumertion since if is from GP
                    case AtlasParameter.EnumType.Enum:
                    case AtlasParameter.EnumType.Bool:
                        this.UpdateForEnumParameter(deviceParameter);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the range checked attribute.
        /// </summary>
        /// <param name="isEnable">if set to <c>true</c> [is enable].</param>
        internal void UpdateRangeCheckedAttribute(bool isEnable)
        {
            try
            {
                foreach (var parameterByMnemo in this.gpHandlerObj.DicoParamByMnemo)
                {
                    IParameter curParameter = parameterByMnemo.Value;
                    IAttribute currentAttribute = curParameter.GetAttribute("Value");
                    if (currentAttribute?.Range != null)
                    {
                        // Applies to every parameter in DicoParamByMnemo that has a Value range.
                        currentAttribute.Range.CheckRangeEnabled = isEnable;

                        // For disable numeric range check
                        // give this instruction because we don't have event's handler on Attribute
                        if (currentAttribute is AbstractMixedAttribute abstractMixAttribute)
                        {
                            // The mixed attribute's numeric part keeps a separate flag that is not
                            // updated from the Range, so it is set explicitly.
                            abstractMixAttribute.NumericAttributeCheckRangeChecked = isEnable;
                        }
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Updates the mixed parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void UpdateForMixedParameter(IParameter parameter)
        {
            if (parameter != null)
            {
                var valueAttribute = parameter.GetAttribute("Value") as IExtendedAttribute;
                string numericRange = this.UpdateNumericRange(parameter, valueAttribute);
                string dicoRange = this.UpdateEnumRange(parameter);

                // A mixed range joins the numeric and enumerated parts, e.g. "+[0;100]" + "+{A§B}"
                // gives "+[0;100]+{A§B}".
                valueAttribute?.UpdateRange(numericRange + dicoRange);
            }
        }

        /// <summary>
        /// Updates the dictionary range.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>Returns Autorez to be inserted.</returns>
        private string UpdateEnumRange(IParameter parameter)
        {
            StringBuilder autoRezBuilder = new StringBuilder("+{");

            // Get GP values
            var values = this.gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(this.GetParameterId(parameter));

            // Add values range
            if (values != null)
            {
                foreach (string reference in values.Keys)
                {
                    // Length 2 means only "+{" has been written, so a separator goes before every
                    // key except the first; e.g. keys A, B give "+{A§B}".
                    if (autoRezBuilder.Length > 2)
                    {
                        autoRezBuilder.Append("§");
                    }

                    autoRezBuilder.Append(reference);
                }
            }

            autoRezBuilder.Append("}");
            return autoRezBuilder.ToString();
        }

        /// <summary>
        /// Updates the numeric range.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <param name="valueAttribute">The value attribute.</param>
        /// <returns>Returns Autorez to be inserted.</returns>
        private string UpdateNumericRange(IParameter parameter, IExtendedAttribute valueAttribute)
        {
            // The 0..255 default is kept only when there is no value attribute; otherwise min and
            // max come from the interpreter, or 0 for unknown parameters.
            string numericRange = "+[0;255]";
            string paramId = this.GetParameterId(parameter);
            string maximumValue = this.gpHandlerObj.ParamMaximumValueHandler.GetValue(paramId).ToString(CultureInfo.InvariantCulture);
            string minimumValue = this.gpHandlerObj.ParamMinimumValueHandler.GetValue(paramId).ToString(CultureInfo.InvariantCulture);

            if (valueAttribute != null)
            {
                var stringBuilder = new StringBuilder();
                stringBuilder.Append("+[");
                stringBuilder.Append(minimumValue);
                stringBuilder.Append(";");
                stringBuilder.Append(maximumValue);
                stringBuilder.Append("]");
                numericRange = stringBuilder.ToString();
            }

            return numericRange;
        }

        /// <summary>
        /// Updates the dictionary parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void UpdateForEnumParameter(IParameter parameter)
        {
            string paramId = this.GetParameterId(parameter);
            var valueAttribute = parameter.GetAttribute("Value");

            StringBuilder autoRez = new StringBuilder("+{");

            // A null result from GetParameterPossibleValues throws here, and the caller swallows
            // it, leaving the range unchanged.
            foreach (KeyValuePair<string, int> possibleValues in this.gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(paramId))
            {
                if (autoRez.Length > 2)
                {
                    autoRez.Append("§");
                }

                autoRez.Append(possibleValues.Key);
            }

            autoRez.Append("}");

            valueAttribute?.UpdateRange(autoRez.ToString());

            var rangeChanged = parameter.GetAttribute("RangeChanged") as BooleanAttribute;

            if (rangeChanged != null)
            {
                bool changedBool = rangeChanged.AsBoolean();
                // The flag is toggled rather than set so every range update registers as a change.
                rangeChanged.ChangeFrom(this, !changedBool, true);
            }
        }

        /// <summary>
        /// Updates the simple parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        private void UpdateForSimpleParameter(IParameter parameter)
        {
            var valueAttribute = parameter.GetAttribute("Value");
            if (valueAttribute != null)
            {
                string numericRange = this.UpdateNumericRange(parameter, valueAttribute);
                valueAttribute.UpdateRange(numericRange);
            }
        }

        /// <summary>
        /// Gets the parameter identifier.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>returns the parameter Id</returns>
        private string GetParameterId(IParameter parameter)
        {
            // parameter id;
            string paramId = parameter.Id;

            // check if parameter has linked attributes
            if (parameter is DeviceParameter deviceParameter && deviceParameter.HasLinkedAttributes())
            {
                paramId = deviceParameter.Mnemo;
            }

            return paramId;
        }
    }
}
