/*
 * Reads a parameter's lower bound, its MinimumValue, from the Ps3Interpreter description reached
 * through the shared GpHandler. It returns the bound as a long or as raw text, or as display text
 * stored in DeviceParameter.DisplayedMinValue. All public methods serialize on one private lock;
 * UpdateValue re-enters it through GetDisplayValue, which a C# lock allows on the owning thread.
 * Failures are swallowed and replaced by 0 or an empty string, so an unknown parameter and an
 * error look alike to callers.
 */
using System;
using ATS48PlusDtmModel;
using Ats48PlusParameterManager.OperationHandlers;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Parameters;

namespace Ats48PlusParameterManager.ParameterValueHandlers
{
    /// <summary>
    /// The ParameterMinimumValue handler class.
    /// </summary>
    public class ParameterMinimumValueHandler
    {
        /// <summary>
        /// The GP handler object.
        /// </summary>
        private readonly GpHandler gpHandlerObj;

        /// <summary>
        /// Represents the handler lock object.
        /// </summary>
        private readonly object accessLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="Ats48PlusParameterManager.ParameterValueHandlers.ParameterMinimumValueHandler"/> class.
        /// </summary>
        /// <param name="gpHandler">Represents the Gp handler object.</param>
        public ParameterMinimumValueHandler(GpHandler gpHandler)
        {
            // Construction requires a GpHandler, so later calls use gpHandlerObj without checking
            // it.
            gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /// <summary>
        /// Gets the value.
        /// </summary>
        /// <returns>The value.</returns>
        /// <param name="parameterId">Parameter id.</param>
        public long GetValue(string parameterId)
        {
            // Stays 0 when the interpreter knows no such parameter or the lookup throws, which
            // callers cannot tell from a real minimum of 0.
            long minValue = 0;
            try
            {
                lock (this.accessLock)
                {
                    // The null-conditional chain keeps minValue unchanged when GetParameterInfo
                    // returns null.
                    minValue = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameterId)?.MinimumValue ?? minValue;
                }
            }
            catch (Exception)
            {
            }

            return minValue;
        }

        /// <summary>
        /// Gets the display value.
        /// </summary>
        /// <returns>The display value.</returns>
        /// <param name="deviceParameter">Device parameter.</param>
        public string GetDisplayValue(DeviceParameter deviceParameter)
        {
            string strDisplayValue = string.Empty;
            try
            {
                lock (this.accessLock)
                {
                    // For parameters with linked attributes the interpreter entry is found under
                    // Mnemo instead of Id.
                    string paramId = deviceParameter.Id;

                    //// Normal case when there are no linked attributes.
                    if (deviceParameter.HasLinkedAttributes())
                    {
                        paramId = deviceParameter.Mnemo;
                    }

                    AtlasParameter param = gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
                    if (param != null)
                    {
                        switch (param.Type)
                        {
                            case AtlasParameter.EnumType.Mapping:
                            case AtlasParameter.EnumType.Bitfield32:
                                // Mapping and Bitfield32 minimums are turned into text by the
                                // interpreter, which maps the raw number to its displayed form.
                                strDisplayValue = gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(param.Mnemo, param.MinimumValue);
                                break;
                            // Integer types produce no number here, leaving strDisplayValue empty
                            // before the unit step.
                            case AtlasParameter.EnumType.Int16:
                            case AtlasParameter.EnumType.Int32:
                            case AtlasParameter.EnumType.UInt16:
                            case AtlasParameter.EnumType.UInt32:
                                break;
                            default:
                                break;
                        }

                        // Presence of a unit is decided by the interpreter's Unit, while the text
                        // added is the parameter's UnitLabel; Trim removes the joining space, so
                        // an empty value with label "V" becomes "V".
                        if (!string.IsNullOrEmpty(param.Unit))
                        {
                            strDisplayValue = (strDisplayValue + " " + deviceParameter.UnitLabel).Trim();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return strDisplayValue;
        }

        /// <summary>
        /// Updates the value.
        /// </summary>
        /// <param name="deviceParameter">Device parameter.</param>
        public void UpdateValue(DeviceParameter deviceParameter)
        {
            try
            {
                lock (this.accessLock)
                {
                    // A null parameter is skipped, so DisplayedMinValue is only written for a real
                    // object.
                    if (deviceParameter != null)
                    {
                        deviceParameter.DisplayedMinValue = GetDisplayValue(deviceParameter);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the raw value.
        /// </summary>
        /// <param name="parameter">Device parameter.</param>
        /// <returns>The raw value.</returns>
        public string GetRawValue(ICustomParameter parameter)
        {
            string strRawValue = string.Empty;
            try
            {
                lock (this.accessLock)
                {
                    // Uses parameter.Id directly even for linked-attribute parameters; a null
                    // parameter throws and the catch turns it into an empty string.
                    AtlasParameter param = gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameter.Id);
                    if (param != null)
                    {
                        strRawValue = param.MinimumValue.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }

            return strRawValue;
        }
    }
}
