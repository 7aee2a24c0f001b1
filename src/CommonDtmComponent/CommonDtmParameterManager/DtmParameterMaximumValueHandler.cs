/*
 * Supplies a parameter's maximum value from the DTM interpreter in three forms: a raw number, a
 * raw string, or a display string with a unit label. UpdateValue writes the display string into
 * DisplayedMaxValue. Every public method takes the same per-instance lock and swallows exceptions,
 * falling back to an empty string or 0. After ReleaseHandler clears the manager reference, lookups
 * throw inside the try and return that fallback.
 */
using System;
using CommonDtmInterfaces;
using CommonParameterTemplates;
using ParametersManager.Valorizations.Parameters;

namespace CommonDtmComponent.CommonDtmParameterManager
{
    public class DtmParameterMaximumValueHandler : IMinMaxValueHandler
    {
        private IBaseHandlerManager _baseHandlerManager;
        /// <summary>
        /// UpdateValue holds this lock while calling GetDisplayValue, which takes it again. C#
        /// locks are reentrant for the same thread, so this does not block.
        /// </summary>
        private readonly object accessLock = new object();

        public DtmParameterMaximumValueHandler(IBaseHandlerManager baseHandlerManager)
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
                        // Only Numeric and Hexa produce a value. Bool, Enumerated and String, and
                        // any type not listed, leave res empty.
                        switch (dpmParam.Type)
                        {
                            case CommonParameterTemplates.DtmParameter.EnumType.Numeric:
                            case CommonParameterTemplates.DtmParameter.EnumType.Hexa:
                                res = _baseHandlerManager.DtmInterpreter.TransformRealValueToDisplayedValue(dpmParam.Mnemo, dpmParam.MaximumValue);
                                break;
                            case CommonParameterTemplates.DtmParameter.EnumType.Bool:
                                break;
                            case CommonParameterTemplates.DtmParameter.EnumType.Enumerated:
                                break;
                            case CommonParameterTemplates.DtmParameter.EnumType.String:
                                break;
                        }

                        // Unit Label
                        if (!String.IsNullOrEmpty(dpmParam.Unit))
                        {
                            // The check uses the DTM parameter's Unit, but the text appended is
                            // the device parameter's UnitLabel. For example, "100" with "mA" gives
                            // "100 mA", and an empty res gives just "mA".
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
            try
            {
                lock (accessLock)
                {
                    // Looks up by Id directly, with no Mnemo substitution. When no info is found,
                    // the method falls through to String.Empty.
                    var dtmParameter = _baseHandlerManager.DtmInterpreter.GetParameterInfo(parameter.Id);
                    if (dtmParameter != null)
                    {
                        var value = dtmParameter.MaximumValue;
                        return value.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }

            return String.Empty;
        }

        public long GetValue(string parameterId)
        {
            long res = 0;
            
            try
            {
                lock (accessLock)
                {
                    // When no info is found, the ?? keeps res at 0.
                    res = _baseHandlerManager.DtmInterpreter.GetParameterInfo(parameterId)?.MaximumValue ?? res;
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
                        // GetDisplayValue swallows its own errors, so a failed lookup stores an
                        // empty string here.
                        deviceParameter.DisplayedMaxValue = GetDisplayValue(deviceParameter);
                    }
                }
            }
            catch (Exception)
            {
            }
        }
    }
}
