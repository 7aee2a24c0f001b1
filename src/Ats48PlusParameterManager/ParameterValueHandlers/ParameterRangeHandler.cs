/*
 * Turns interpreter data about a parameter into a range string and hands it to the parameter's
 * Value attribute through UpdateRange. UpdateParametersRange resolves the interpreter id with
 * GetParameterId, asks the interpreter for the parameter type and dispatches on it. Numeric
 * parameters get "+[min;max]" from the minimum and maximum value handlers, enumerated ones get
 * "+{...}" built from the interpreter's possible-value keys, and mixed ones get both strings
 * joined. Every lookup goes through the shared GpHandler. UpdateRangeCheckedAttribute is separate:
 * it switches range checking on or off for every parameter in that handler's dictionary.
 */
using System;
using System.Text;
using System.Globalization;
using Ats48PlusParameterManager.OperationHandlers;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes.Mixed;
using ATS48PlusDtmModel;
using CommonParameterTemplates;

namespace Ats48PlusParameterManager.ParameterValueHandlers
{
    /// <summary>
    /// Responsible of the management of parameters ranges.
    /// </summary>
    public class ParameterRangeHandler
    {
        /// <summary>
        /// Shared GpHandler that supplies the interpreter, the min/max value handlers and the
        /// parameter dictionary used by every method here.
        /// </summary>
        private readonly GpHandler _gpHandlerObj;

        /// <summary>
        /// Constructor of this handler.
        /// <param name="gpHandler">undisclosed.</param>
        /// </summary>
        public ParameterRangeHandler(GpHandler gpHandler)
        {
            // Construction fails with an exception when no GpHandler is given, so later methods
            // never check this field for null.
            _gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /// <summary>
        /// Method to update parameter range.
        /// </summary>
        /// <param name="deviceParameter">The device parameter instance</param>
        public void UpdateParametersRange(DeviceParameter deviceParameter)
        {
            try
            {
                string currentMnemo = GetParameterId(deviceParameter);

                // Only the four types listed below change anything; any other type returned by the
                // interpreter leaves the range untouched. Exceptions from any branch are caught
                // below and dropped, so the caller gets no signal of failure.
                switch (_gpHandlerObj.Ps3Interpreter.GetParameterType(currentMnemo))
                {
                    case AtlasParameter.EnumType.Numeric:

                        UpdateForSimpleParameter(deviceParameter);
                        break;

                    case AtlasParameter.EnumType.NumericMixed:
                        UpdateForMixedParameter(deviceParameter);
                        break;

                        // Enum typed parameters
                    case AtlasParameter.EnumType.EnumerateSigned:
                    // Signed and unsigned enumerations build the same kind of range string.
                    case AtlasParameter.EnumType.EnumerateUnsigned:
                        UpdateForEnumParameter(deviceParameter);
                        break;
                }
            }
            catch (Exception)
            {
            }
        }

        internal void UpdateRangeCheckedAttribute(bool isEnable)
        {
            try
            {
                foreach (var entry in _gpHandlerObj.DicoParamByMnemo)
                {
                    // Parameters whose Value attribute is missing or has no Range are skipped.
                    var attribute = entry.Value.GetAttribute("Value");
                    if (attribute?.Range != null)
                    {
                        attribute.Range.CheckRangeEnabled = isEnable;

                        if (attribute is AbstractMixedAttribute mixedAttribute)
                        {
                            // Mixed attributes carry a separate flag for their numeric part, which
                            // is set to the same value so both parts follow the same setting.
                            mixedAttribute.NumericAttributeCheckRangeChecked = isEnable;
                        }
                    }
                }
            }
            catch (Exception)
            {
                throw;
            }
        }
        /// <summary>
        /// Method for updating range for mixed parameters.
        /// </summary>
        /// <param name="parameter">undisclosed.</param>
        private void UpdateForMixedParameter(IParameter parameter)
        {
            string parameterId = GetParameterId(parameter);
            // Min and max are resolved with the same id used for the possible values below, and
            // are formatted with the invariant culture so the range text does not vary with the
            // machine's culture.
            string maxValue = _gpHandlerObj.ParamMaximumValueHandler.GetValue(parameterId).ToString(CultureInfo.InvariantCulture);
            string minValue = _gpHandlerObj.ParamMinimumValueHandler.GetValue(parameterId).ToString(CultureInfo.InvariantCulture);
            IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");
            string numericRange = "+[0;255]";
            StringBuilder stringBuilderRangeEnum = new StringBuilder("+{");

            if (valueAttribute != null)
            {
                StringBuilder numericParameterRange = new StringBuilder();
                numericParameterRange.Append("+[");
                numericParameterRange.Append(minValue);
                numericParameterRange.Append(";");
                numericParameterRange.Append(maxValue);
                numericParameterRange.Append("]");
                numericRange = numericParameterRange.ToString();
            }

            // Possible values are looked up by the same id used for min and max above, so a
            // linked parameter gets its enum part from the same interpreter entry.
            foreach (var item in _gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(parameterId).Keys)
            {
                // The builder starts as "+{" (length 2), so a separator is added only between
                // items: keys 1, 2, 3 give "+{1§2§3}", and no keys give "+{}".
                if (stringBuilderRangeEnum.Length > 2)
                {
                    stringBuilderRangeEnum.Append("§");
                }
                stringBuilderRangeEnum.Append(item);
            }
            stringBuilderRangeEnum.Append("}");

            // The numeric and enum parts are concatenated, e.g. "+[0;100]" and "+{1§2}" give
            // "+[0;100]+{1§2}"; without a Value attribute nothing is updated.
            valueAttribute?.UpdateRange(numericRange + stringBuilderRangeEnum);
        }

        /// <summary>
        /// Method for updating range for enum parameters
        /// </summary>
        /// <param name="parameter">undisclosed.</param>
        private void UpdateForEnumParameter(IParameter parameter)
        {
            string parameterId = GetParameterId(parameter);
            IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");
            StringBuilder possibleValues = new StringBuilder("+{");
            foreach (var item in _gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(parameterId).Keys)
            {
                if (possibleValues.Length > 2)
                {
                    possibleValues.Append("§");
                }
                possibleValues.Append(item);
            }
            possibleValues.Append("}");

            if (valueAttribute != null)
            {
                valueAttribute.UpdateRange(possibleValues.ToString());
            }

            // RangeChanged is inverted on every enum range update, so its value alternates and
            // only the change itself marks that the range was rebuilt; parameters without a
            // BooleanAttribute of that name are skipped.
            if (parameter.GetAttribute("RangeChanged") is BooleanAttribute rangeChangedAttribute)
            {
                bool rangeChanged = rangeChangedAttribute.AsBoolean();
                rangeChangedAttribute.ChangeFrom(this, !rangeChanged, true);
            }
        }

        /// <summary>
        /// ReInit the range for simple Parameters
        /// </summary>
        /// <param name="parameter">undisclosed.</param>
        private void UpdateForSimpleParameter(IParameter parameter)
        {
            string parameterId = GetParameterId(parameter);
            string maxValue = _gpHandlerObj.ParamMaximumValueHandler.GetValue(parameterId).ToString(CultureInfo.InvariantCulture);
            string minValue = _gpHandlerObj.ParamMinimumValueHandler.GetValue(parameterId).ToString(CultureInfo.InvariantCulture);

            IExtendedAttribute valueAttribute = parameter.GetAttribute("Value");
            if (valueAttribute != null)
            {
                StringBuilder numericParameterRange = new StringBuilder();
                numericParameterRange.Append("+[");
                numericParameterRange.Append(minValue);
                numericParameterRange.Append(";");
                numericParameterRange.Append(maxValue);
                numericParameterRange.Append("]");
                // For a minimum of 0 and a maximum of 100 the range becomes "+[0;100]".
                valueAttribute.UpdateRange(numericParameterRange.ToString());
            }
        }
        /// <summary>
        /// Returns the Mnemo for device parameters with linked attributes and the Id otherwise, so
        /// linked parameters are looked up in the interpreter under their mnemonic.
        /// </summary>
        private string GetParameterId(IParameter parameter)
        {
            string currentMnemo = parameter.Id;
            if (parameter is DeviceParameter deviceParameter && deviceParameter.HasLinkedAttributes())
            {
                currentMnemo = deviceParameter.Mnemo;
            }

            return currentMnemo;
        }
    }
}
