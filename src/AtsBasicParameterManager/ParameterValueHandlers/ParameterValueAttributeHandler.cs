/*
 * Derives the ModifiedCV, ModifiedFS and ModifiedEx flags of a parameter's "Value" attribute. It
 * compares the current value with either the factory value or a stored configuration value.
 * UpdateValueAttributes is the only public entry: it runs the CV step, then the FS step, then
 * writes ModifiedEx as the OR of both. Numbers come from the GP handler's ParamValueHandler, enum
 * keys from its Ps3Interpreter, and the configuration code from the "CGTY" parameter of the
 * current configuration.
 */
using System;
using System.Globalization;
using System.Linq;
using AtsBasicParameterManager.OperationHandlers;
using AtsBasicInterpreter;
using KernelInterfaces.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Parameters;
using CommonParameterTemplates;
using ParametersManager.Descriptors.DataTypes.Mixed;
using ParametersManager.Tools;

namespace AtsBasicParameterManager.ParameterValueHandlers
{
    public class ParameterValueAttributeHandler
    {
        #region Private members

        private readonly GpHandler gpHandlerObj;

        #endregion


        #region Public methods Implementations

        public ParameterValueAttributeHandler(GpHandler gpHandler)
        {
            // A null handler is rejected here, so later members dereference gpHandlerObj without
            // checks.
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        #endregion


        #region Management of the ModifiedCV Attribute

        /// <summary>
        /// Management of the ModifiedCV Attribute : Hmi Cv have been modified value.
        /// </summary>
        private void UpdateModifiedCvAttribute(IExtendedAttribute valueAttr, out bool modifiedCv)
        {
            // The default false also covers a null attribute and the skipped case below, so
            // ModifiedEx then depends only on the FS result.
            modifiedCv = false;

            if (valueAttr != null)
            {
                var modifiedCvAttribute = valueAttr.GetProperty("ModifiedCV");

                // do not manage ModifiedCV when pretreatment is completed.
                if (!gpHandlerObj.IsPreTreatmentCompleted && gpHandlerObj.Kernel.DtmMode != DtmMode.DtmOffline)
                {
                    // Copies the attribute's own Modified flag into ModifiedCV. Once pretreatment
                    // completes or the kernel runs DtmOffline, ModifiedCV is left untouched and
                    // the out value stays false.
                    modifiedCv = valueAttr.Modified;
                    modifiedCvAttribute.ChangeFrom(this, modifiedCv, true);
                }
}
}
#endregion

        #region Management of the ModifiedFS Attribute

        /// <summary>
        /// Management of the ModifiedFS Attribute : FS have been modified value.
        /// </summary>
        /// <param name="parameter"></param>
private void UpdateModifiedFsAttribute(IParameter parameter, out bool modifiedFs)
{
    var valueAttr = parameter.GetAttribute("Value");

    var deviceParameter = parameter as DeviceParameter;

    modifiedFs = false;

    if (deviceParameter != null)
    {
        var id = deviceParameter.Id;
        // Parameters with linked attributes are looked up by Mnemo instead of Id, the same rule
        // ParameterValueHandler.GetParameterId applies.
        if (deviceParameter.HasLinkedAttributes())
        {
            id = deviceParameter.Mnemo;
        }

        if (valueAttr != null)
        {
            var modifiedFsAttr = valueAttr.GetProperty("ModifiedFS");

            long factoryValue;
            long modelCurrentValue;
            // Booleans are compared as 0/1: the model side from AsBoolean, the factory side by
            // testing DisplayedFactoryValue for "True", so any other text gives 0.
            if (valueAttr is BooleanAttribute)
            {
                modelCurrentValue = valueAttr.AsBoolean() ? 1 : 0;
                factoryValue = deviceParameter.DisplayedFactoryValue.Equals("True") ? 1 : 0;
            }
            else
            {
                // Get user value
                modelCurrentValue = gpHandlerObj.ParamValueHandler.GetCurrentValue(id);
                factoryValue = gpHandlerObj.ParamValueHandler.GetFactoryValue(id);
            }

            // Get Configuration value
            var cgty = gpHandlerObj.GetCurrentConfiguration().GetParameter("CGTY")?.GetAttribute("Value");

            if (cgty != null)
            {
                // With CGTY "CUS" the reference is the factory value, and with any other CGTY it
                // is OemConf0ValueAttribute. When there is no CGTY attribute, ModifiedFS is not
                // written and modifiedFs stays false.
                if (cgty.AsString().Equals("CUS"))
                {
                    modifiedFs = !(modelCurrentValue == factoryValue);
                    modifiedFsAttr.ChangeFrom(this, modifiedFs, true);
                }
                else
                {
                    var conf0RawValue = deviceParameter.GetAttributeValue("OemConf0ValueAttribute");
                    if (conf0RawValue != null)
                    {
                        // An unparsable raw value leaves 0, while "12" parses to 12. An enumerable
                        // attribute may then replace it with the value of the first possible-value
                        // key equal to the raw text.
                        Int64.TryParse(conf0RawValue, NumberStyles.Any, CultureInfo.InvariantCulture, out var conf0RawValueParsed);

                        if (deviceParameter.GetAttribute("Value") is IEnumerableAttribute
                            && gpHandlerObj.Ps3Interpreter != null)
                        {
                            var possibleValues = gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(id);
                            if (possibleValues != null)
                            {
                                foreach (var possibleValue in possibleValues.Where(possibleValue => possibleValue.Key == conf0RawValue))
                                {
                                    conf0RawValueParsed = possibleValue.Value;
                                    break;
                                }
                            }
                        }

                        modifiedFs = !(modelCurrentValue == conf0RawValueParsed);
                        modifiedFsAttr.ChangeFrom(this, modifiedFs, true);
                    }
                }
            }
        }

        // Runs for every parameter, non-device ones included, giving ModifiedEx the FS result
        // alone. UpdateValueAttributes then overwrites it with the combined flag.
        valueAttr?.GetProperty("ModifiedEx")?.ChangeFrom(this, modifiedFs, true);
    }
}
        #endregion

        #region Update Parameter valorization
        /// <summary>
        /// Updating the parameter's Attributes ( ModifiedCV / ModifiedFS / ModifiedEx).
        /// </summary>
        public virtual void UpdateValueAttributes(IParameter parameter)
        {
            try
            {
                var valueAttr = parameter.GetAttribute("Value");

                UpdateModifiedCvAttribute(valueAttr, out var modifiedCv);

                UpdateModifiedFsAttribute(parameter, out var modifiedFs);

                // Written last so that either flag sets ModifiedEx: for example, CV true and FS
                // false gives true. Exceptions from any step are swallowed, and earlier writes
                // remain.
                valueAttr.GetProperty("ModifiedEx")?.ChangeFrom(this, modifiedFs || modifiedCv, true);
            }
            catch (Exception)
            {
                // exception should not break the process for edition of parameter
            }
        }
        #endregion
    }
}
