using System;
using System.Globalization;
using System.Linq;
using CommonParameterTemplates;
using KernelInterfaces.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Attributes.Enum;
using ParametersManager.Valorizations.Parameters;
using AtsOptimumParameterManager.Utilities.Logger;
using AtsOptimumParameterManager.OperationHandlers;

namespace AtsOptimumParameterManager.ParameterValueHandlers
{
    /// <summary>
    /// Class to manage parameter value attribute.
    /// </summary>
    public class ParameterValueAttributeHandler
    {
        #region Private Members

        /// <summary>
        /// GpHandler Object.
        /// </summary>
        private readonly GpHandler gpHandlerObj = null;

        #endregion Private Members

        #region Public Methods

        /// <summary>
        /// Constructor of ParameterValueAttributeHandler class
        /// </summary>
        /// <param name="gpHandler">GpHandler Instance</param>
        public ParameterValueAttributeHandler(GpHandler gpHandler)
        {
            // A null handler is rejected here because every method dereferences gpHandlerObj
            // without a check.
            if (gpHandler == null)
            {
                throw new NullReferenceException("GpHandler object can not be null.");
            }
            else
            {
                this.gpHandlerObj = gpHandler;
            }
        }

        /// <summary>
        /// Method to update CV value attributes if any.
        /// </summary>
        /// <param name="valueAttr">Extended parameter value attribute.</param>
        /// <param name="modifiedCv">Is modified from CV point of view ?</param>
        private void UpdateModifiedCvAttribute(IExtendedAttribute valueAttr, out bool modifiedCv)
        {
            // Defaults to false, so skipping the update below, or a null attribute, reports the
            // parameter as unmodified from the CV point of view.
            modifiedCv = false;
            if (valueAttr != null)
            {
                // GetProperty is read before the guard, but the returned property is only used
                // inside it.
                IAttribute modifiedCVAtb = valueAttr.GetProperty("ModifiedCV");

                // Update the CV1/CV2/CV3 value attributes
                // *** Pre-treatment if necessary (only for the DtmMode.UpdateState)
                // If a pre-treatment has been done, do not update the value
                if ((this.gpHandlerObj.IsPreTreatmentCompleted == false) &&
                    (this.gpHandlerObj.Kernel.DtmMode != DtmMode.UpdateState))
                {
                    // The attribute's own Modified flag is taken as the CV state and pushed with
                    // forced notification so listeners refresh even when the flag is unchanged.
                    modifiedCv = valueAttr.Modified;
                    modifiedCVAtb.ChangeFrom(this, modifiedCv, forceNotification: true);
                }
            }
        }

        /// <summary>
        /// Method to update FS value attribute if any.
        /// </summary>
        /// <param name="parameter">Parameter to process.</param>
        /// <param name="modifiedFs">Is modified from FS point of view ?</param>
        private void UpdateModifiedFsAttribute(IParameter parameter, out bool modifiedFs)
        {
            IExtendedAttribute valueAttr = parameter.GetAttribute("Value");
            modifiedFs = false;
            // Only DeviceParameter instances get FS and ModifiedEx handling; any other parameter
            // leaves modifiedFs false and touches no attribute here.
            if (parameter is DeviceParameter deviceParameter)
            {
                // Parameters with linked attributes are keyed in the engine by Mnemo, all others
                // by Id; this matches GetParameterId in ParameterValueHandler.
                string paramMnemo = deviceParameter.HasLinkedAttributes() ? deviceParameter.Mnemo : deviceParameter.Id;
                // Update the FS value attribute
                if (valueAttr != null)
                {
                    IAttribute modifiedFSAtb = valueAttr.GetProperty("ModifiedFS");
                    long currentValue;
                    long factoryValue;
                    // Definition of Current Value and Factory Value
                    if (valueAttr is BooleanAttribute)
                    {
                        // Boolean values are reduced to 1 or 0 so they compare like integers, and
                        // the factory side is read from its displayed text, which must be exactly
                        // "True" to count as 1.
                        currentValue = (valueAttr as IAttribute).AsBoolean() ? 1 : 0;
                        factoryValue = deviceParameter.DisplayedFactoryValue.Equals("True") ? 1 : 0;
                    }
                    else
                    {
                        // Non-boolean values come from the engine, where signed parameters are
                        // already narrowed to int, so both sides are comparable longs.
                        currentValue = this.gpHandlerObj.ParamValueHandler.GetCurrentValue(paramMnemo);
                        factoryValue = this.gpHandlerObj.ParamValueHandler.GetFactoryValue(paramMnemo);
                    }

                    // Update the modified attribute of the parameter
                    IExtendedAttribute cgtyValueAtb = this.gpHandlerObj.GetCurrentConfiguration().GetParameter("CGTY")?.GetAttribute("Value");
                    // Without a CGTY parameter no FS comparison is made, modifiedFs stays false
                    // and the ModifiedFS property is left untouched.
                    if (cgtyValueAtb != null)
                    {
                        // In CUS configuration the reference is the factory value; otherwise it is
                        // the OEM configuration 0 value stored on the parameter.
                        if ((cgtyValueAtb as IAttribute).AsString().Equals("CUS"))
                        {
                            modifiedFs = (currentValue == factoryValue) ? false : true;
                            modifiedFSAtb.ChangeFrom(this, modifiedFs, forceNotification: true);
                        }
                        else
                        {
                            string conf0RawValue = deviceParameter.GetAttributeValue("OemConf0ValueAttribute");
                            // If no OEM configuration 0 value is stored, ModifiedFS is not changed
                            // for this parameter.
                            if (conf0RawValue != null)
                            {
                                // A failed parse leaves conf0Value at 0, so an unparseable raw
                                // value compares against 0 unless the enum lookup below replaces
                                // it.
                                long.TryParse(conf0RawValue, NumberStyles.Any, CultureInfo.InvariantCulture, out long conf0Value);
                                // For enum parameters the stored raw text may be a possible-value
                                // key rather than a number; the matching entry's numeric value is
                                // used instead.
                                if (deviceParameter.GetAttribute("Value") is IEnumerableAttribute)
                                {
                                    // #93532 / #120335 - name & value maybe is from 0 or from 1,use value compare directly instead of name
                                    var deviceParameterValues = this.gpHandlerObj.Ps3Interpreter?.GetParameterPossibleValues(paramMnemo);
                                    if (deviceParameterValues != null)
                                    {
                                        // Only the first key that equals the raw text is used;
                                        // with no match the parsed number, or 0, stays in place.
                                        foreach (var possibleValue in deviceParameterValues.Where(possibleValue => possibleValue.Key == conf0RawValue))
                                        {
                                            conf0Value = possibleValue.Value;
                                            break;
                                        }
                                    }
                                }


                                modifiedFs = (currentValue == conf0Value) ? false : true;
                                modifiedFSAtb.ChangeFrom(this, modifiedFs, forceNotification: true);
                            }
                        }
                    }
                }

                // ModifiedEx here reflects only the FS result; UpdateValueAttributes sets it again
                // afterwards with the CV result included.
                IAttribute modifiedExAtb = valueAttr?.GetProperty("ModifiedEx");
                modifiedExAtb?.ChangeFrom(this, modifiedFs, forceNotification: true);
            }
        }

        /// <summary>
        /// Method to update all Value Attributes.
        /// </summary>
        /// <param name="parameter">Generic parameter</param>
        public virtual void UpdateValueAttributes(IParameter parameter)
        {
            try
            {
                IExtendedAttribute valueAttr = parameter.GetAttribute("Value");
                // Update the CV1/CV2/CV3 value attributes
                // *** Pre-treatment if necessary (only for the DtmMode.UpdateState)
                // If a pre-treatment has been done, do not update the value
                UpdateModifiedCvAttribute(valueAttr, out bool modifiedCv);

                // Update the FS value attribute
                UpdateModifiedFsAttribute(parameter, out bool modifiedFs);

                // Runs last so ModifiedEx ends up as the OR of CV and FS, overwriting the FS-only
                // value set inside UpdateModifiedFsAttribute.
                valueAttr?.GetProperty("ModifiedEx")?.ChangeFrom(this, modifiedFs || modifiedCv, forceNotification: true);
            }
            catch (Exception ex)
            {
             // All failures are only logged, so a caller cannot tell whether the modified flags
             // were updated.
             GpHMILogger.LogError($"Error in UpdateValueAttributes() method : {ex.Message}");
            }
        }

        #endregion Public Methods
    }
}
