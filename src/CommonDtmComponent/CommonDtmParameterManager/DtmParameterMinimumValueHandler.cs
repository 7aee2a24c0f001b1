/*
 * Mirrors the maximum-value handler for minimum values: it reads MinimumValue from the DTM
 * interpreter, formats it, and writes the display string into DisplayedMinValue. All public
 * methods share one per-instance lock and swallow exceptions, returning an empty string or 0.
 * Bool, Float, Enumerated and String parameters throw inside GetDisplayValue. That exception is
 * caught in the same method, so they produce an empty display value with no unit label.
 */
using System;
using CommonDtmInterfaces;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.CommonDtmParameterManager
{
    public class DtmParameterMinimumValueHandler : IMinMaxValueHandler
    {
        private IBaseHandlerManager _baseHandlerManager;
        /// <summary>
        /// Taken by every public method. UpdateValue's nested call into GetDisplayValue re-enters
        /// it on the same thread.
        /// </summary>
        private readonly object accessLock = new object();

        public DtmParameterMinimumValueHandler(IBaseHandlerManager baseHandlerManager)
        {
            _baseHandlerManager = baseHandlerManager;
        }

        /// <inheritdoc />
        public string GetDisplayValue(CommonParameterTemplates.DeviceParameter deviceParameter)
        {
            var res = string.Empty;
            try
            {
                lock (accessLock)
                {
                    // A parameter with linked attributes is looked up by its Mnemo instead of its
                    // Id.
                    string paramId = deviceParameter.Id;
                    if (deviceParameter.HasLinkedAttributes())
                    {
                        paramId = deviceParameter.Mnemo;
                    }

                    DtmParameter dpmParam = _baseHandlerManager.DtmInterpreter.GetParameterInfo(paramId);
                    if (dpmParam != null)
                    {
                        switch (dpmParam.Type)
                        {
                            case CommonParameterTemplates.DtmParameter.EnumType.Numeric:
                            case CommonParameterTemplates.DtmParameter.EnumType.Hexa:
                                // Only Numeric and Hexa reach a formatted value.
                                res = _baseHandlerManager.DtmInterpreter.TransformRealValueToDisplayedValue(dpmParam.Mnemo, dpmParam.MinimumValue);
                                break;
                            case CommonParameterTemplates.DtmParameter.EnumType.Bool:
                                // These throws skip the unit label and land in the catch below, so
                                // the method returns an empty string.
                                throw new Exception("This kind of parameter has not min value");
                            case CommonParameterTemplates.DtmParameter.EnumType.Float:
                                throw new Exception("This kind of parameter has not min value");
                            case CommonParameterTemplates.DtmParameter.EnumType.Enumerated:
                                throw new Exception("This kind of parameter has not min value");
                            case CommonParameterTemplates.DtmParameter.EnumType.String:
                                throw new Exception("This kind of parameter has not min value");
                        }   

                        // Unit Label
                        if (!String.IsNullOrEmpty(dpmParam.Unit))
                        {
                            // Reached for Numeric and Hexa, and for any type not listed, whose res
                            // is still empty. For example, "0" with UnitLabel "V" gives "0 V".
                            res = (res + " " + deviceParameter.UnitLabel).Trim();
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return res;
        }

        public string GetRawValue(ICustomParameter parameter)
        {
            var rawValue = string.Empty;
            try
            {
                lock (accessLock)
                {
                    // Uses parameter.Id as is, unlike GetDisplayValue. Missing info or an
                    // exception leaves rawValue empty.
                    var dtmParameter = _baseHandlerManager.DtmInterpreter.GetParameterInfo(parameter.Id);
                    if (dtmParameter != null)
                    {
                        rawValue = dtmParameter.MinimumValue.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }

            return rawValue;
        }

        public long GetValue(string parameterId)
        {
            long res = 0;
            
            try
            {
                lock (accessLock)
                {
                    // A missing parameter keeps the 0 default through ??.
                    res = _baseHandlerManager.DtmInterpreter.GetParameterInfo(parameterId)?.MinimumValue ?? res;
                }
            }
            catch (Exception)
            {
            }

            return res;
        }

        public void InitializeHandler()
        {
            // no-op
        }

        public void ReleaseHandler()
        {
            _baseHandlerManager = null;
        }

        public void UpdateValue(CommonParameterTemplates.DeviceParameter deviceParameter)
        {
            try
            {
                lock (accessLock)
                {
                    if (deviceParameter != null)
                    {
                        // Stores whatever GetDisplayValue returns. This is an empty string for
                        // types without a minimum or after any failure.
                        deviceParameter.DisplayedMinValue = GetDisplayValue(deviceParameter);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
