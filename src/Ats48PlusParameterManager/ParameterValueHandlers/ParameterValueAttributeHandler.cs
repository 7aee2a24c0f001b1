/*
 * Works out whether a parameter's value differs from its reference values and records the answers
 * as ModifiedCV, ModifiedFS and ModifiedEx properties on the parameter's value attribute.
 * UpdateValueAttributes is the entry point: it computes the configuration-change flag first, then
 * the factory or OEM difference flag, and finally writes their OR into ModifiedEx. Current and
 * factory numbers come from the GpHandler's ParamValueHandler. The CGTY parameter of the current
 * configuration decides whether the reference is the factory value ("CUS") or the OemConf0 value
 * stored on the parameter. Any exception ends the sequence silently, leaving later flags
 * untouched.
 */
using Ats48PlusParameterManager.OperationHandlers;
using CommonParameterTemplates;
using KernelInterfaces.Architecture;
using ParametersManager.Tools;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Globalization;
using System.Linq;

namespace Ats48PlusParameterManager.ParameterValueHandlers
{
    /// <summary>
    /// Parameter value attribute handler.
    /// </summary>
    public class ParameterValueAttributeHandler
    {
        /// <summary>
        /// GpHandler object.
        /// </summary>
        private readonly GpHandler gpHandlerObj;

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterValueAttributeHandler"/> class.
        /// </summary>
        public ParameterValueAttributeHandler(GpHandler gpHandler)
        {
            // Every method below dereferences gpHandlerObj without a null check, relying on this
            // guard.
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /// <summary>
        /// Update ModifiedCv Attribute.
        /// </summary>
        /// <param name="valueAttr">Value attribut.</param>
        /// <param name="modifiedCv">Modified CV.</param>
        private void UpdateModifiedCvAttribute(IExtendedAttribute valueAttr, out bool modifiedCv)
        {
            // Set first so every early return, including a null attribute, hands the caller a
            // defined false.
            modifiedCv = false;
            if (valueAttr == null)
            {
                return;
            }

            var modifiedCvAttribute = valueAttr.GetProperty(ValorizationConstants.ModifiedCVAttributeName);
            // The flag is only copied while pre-treatment is still running in CONFIGURATION mode;
            // otherwise ModifiedCV keeps its previous value and modifiedCv is reported as false.
            if (!gpHandlerObj.IsPreTreatmentCompleted && gpHandlerObj.Kernel.DtmMode == DtmMode.CONFIGURATION)
            {
                modifiedCv = valueAttr.Modified;
                modifiedCvAttribute.ChangeFrom(this, modifiedCv, true);
            }
        }

        /// <summary>
        /// Update ModifiedFs Attribute.
        /// </summary>
        /// <param name="parameter">Current Parameter.</param>
        /// <param name="modifiedFs">Modified FS.</param>
        private void UpdateModifiedFsAttribute(IParameter parameter, out bool modifiedFs)
        {
            var valueAttr = parameter.GetAttribute(ValorizationConstants.ValueAttributeName);
            DeviceParameter deviceParam = parameter as DeviceParameter;
            modifiedFs = false;
            // Only DeviceParameter instances are compared; any other IParameter leaves modifiedFs
            // false and no property changed.
            if (deviceParam != null)
            {
                var paramId = deviceParam.Id;
                // For parameters with linked attributes the Mnemo, not the Id, is what the value
                // handler is queried with.
                if (deviceParam.HasLinkedAttributes())
                {
                    paramId = deviceParam.Mnemo;
                }

                if (valueAttr != null)
                {
                    long currentValue;
                    long factoryValue;
                    var modifiedFsAttribute = valueAttr.GetProperty(ValorizationConstants.ModifiedFSAttributeName);
                    // Booleans are compared as 0/1; the factory side is read back from display
                    // text, so it counts as 1 only when DisplayedFactoryValue is exactly "True".
                    if (valueAttr is BooleanAttribute)
                    {
                        currentValue = valueAttr.AsBoolean() ? 1 : 0;
                        factoryValue = deviceParam.DisplayedFactoryValue.Equals("True") ? 1 : 0;
                    }
                    else
                    {
                        currentValue = gpHandlerObj.ParamValueHandler.GetCurrentValue(paramId);
                        factoryValue = gpHandlerObj.ParamValueHandler.GetFactoryValue(paramId);
                    }

                    // Update modifiedFs in modified cv or in modified ex or in modified list
                    var cgty = gpHandlerObj.GetCurrentConfiguration().GetParameter("CGTY")?.GetAttribute(ValorizationConstants.ValueAttributeName);
                    // Without a CGTY value neither branch runs, so ModifiedFS is not written and
                    // modifiedFs stays false.
                    if (cgty != null)
                    {
                        if (cgty.AsString().Equals("CUS"))
                        {
                            // In the customer configuration the reference is the factory value;
                            // current 50 against factory 50 gives false, 60 against 50 gives true.
                            modifiedFs = currentValue != factoryValue;
                            modifiedFsAttribute.ChangeFrom(this, modifiedFs, true);
                        }
                        else
                        {
                            string conf0RawValue = deviceParam.GetAttributeValue(ValorizationConstants.OemConf0ValueAttributeName);
                            // A parameter without an OemConf0 value leaves ModifiedFS unchanged
                            // and modifiedFs false.
                            if (conf0RawValue != null)
                            {
                                // Text that does not parse leaves conf0Value at 0, which the enum
                                // lookup below may still replace.
                                long.TryParse(conf0RawValue, NumberStyles.Any, CultureInfo.InvariantCulture, out long conf0Value);

                                //// Fix for Differences found for on ALL  OEM firmwares for media 'InputOutputParameters (RO)' parameters 
                                //// issue is factory(oemcofvalue) exists with offset and current config 0ffset(modbus.add, limit.value is missing.)
                                //// Transform value of conf0 to enum key in order to benefit from enum value attribute TransformRealValueToDisplayedValue
                                if (deviceParam.GetAttribute(ValorizationConstants.ValueAttributeName) is IEnumerableAttribute && gpHandlerObj.Ps3Interpreter != null)
                                {
                                    var possibleValues = gpHandlerObj.Ps3Interpreter.GetParameterPossibleValues(paramId);
                                    if (possibleValues != null)
                                    {
                                        // When the raw OemConf0 text equals a possible-value key,
                                        // that key's number replaces the parsed value; the first
                                        // match wins and unmatched text keeps the parsed number.
                                        foreach (var possibleValue in possibleValues.Where(possibleValue => possibleValue.Key == conf0RawValue))
                                        {
                                            conf0Value = possibleValue.Value;
                                            break;
                                        }
                                    }
                                }

                                modifiedFs = currentValue != conf0Value;
                                modifiedFsAttribute.ChangeFrom(this, modifiedFs, true);
                            }
                        }
                    }
                }

                // Here ModifiedEx gets modifiedFs alone; UpdateValueAttributes then overwrites it
                // with the OR of both flags, so modifiedCv true and modifiedFs false ends as true.
                var modifiedExAttribute = valueAttr?.GetProperty(ValorizationConstants.ModifiedExAttributeName);
                if (modifiedExAttribute == null)
                {
                    return;
                }

                modifiedExAttribute.ChangeFrom(this, modifiedFs, true);
            }
        }

        /// <summary>
        /// Updates the value attributes.
        /// </summary>
        /// <param name="parameter">Parameter.</param>
        public virtual void UpdateValueAttributes(IParameter parameter)
        {
            // The three steps share one catch, so an exception in one, such as from a missing
            // property, skips the rest without any report; a null value attribute reaches the
            // final ModifiedEx step and ends there in an exception.
            try
            {
                var valueAttr = parameter.GetAttribute(ValorizationConstants.ValueAttributeName);

                // Update modifiedCv
                this.UpdateModifiedCvAttribute(valueAttr, out bool modifiedCv);

                // Update modifiedFs
                this.UpdateModifiedFsAttribute(parameter, out bool modifiedFs);

                // Update modifiedEx
                valueAttr.GetProperty(ValorizationConstants.ModifiedExAttributeName)?.ChangeFrom(this, modifiedCv || modifiedFs, true);
            }
            catch (Exception)
            {
            }
        }
    }
}
