namespace AtsBasicParameterManager.ParameterValueHandlers
{
    using System;

    using AtsBasicParameterManager.OperationHandlers;

    using CommonParameterTemplates;

    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Reads parameter minimum values from the Ps3 interpreter. Its lock is separate from the
    /// display handler's lock.
    /// </summary>
    public class ParameterMinimumValueHandler
    {
        private readonly GpHandler gpHandlerObj;

        private readonly object accessLock = new object();

        /// <summary>
        /// Initializes a new instance of the ParameterMinimumValueHandler class.
        /// </summary>
        /// <param name="gpHandler">The gp handler object reference.</param>
        public ParameterMinimumValueHandler(GpHandler gpHandler)
        {
            this.gpHandlerObj = gpHandler
                                ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /// <summary>
        /// Gets the parameter minimum value using the parameter id.
        /// </summary>
        /// <param name="parameterId">The parameter id.</param>
        /// <returns>Returns the parameter minimum value.</returns>
        public long GetValue(string parameterId)
        {
            // Returns 0 for an unknown parameter or on any failure, which cannot be told apart
            // from a real minimum of 0.
            long minimumValue = 0;

            try
            {
                lock (this.accessLock)
                {
                    minimumValue = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameterId)?.MinimumValue ?? minimumValue;
                }
            }
            catch (Exception)
            {
            }

            return minimumValue;
        }

        /// <summary>
        /// Updates the parameter minimum value in a thread safe way.
        /// </summary>
        /// <param name="deviceParameter">The device parameter reference.</param>
        public void UpdateValue(DeviceParameter deviceParameter)
        {
            try
            {
                lock (this.accessLock)
                {
                    if (deviceParameter != null)
                    {
                        // false selects MinimumValue in GetDisplayValue.
                        deviceParameter.DisplayedMinValue = this.gpHandlerObj.ParamDisplayValueHandler.GetDisplayValue(deviceParameter, false);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Looks up by parameter.Id only, without the Mnemo substitution used for linked
        /// parameters. Uses current-culture formatting. Returns empty for unknown ids or a null
        /// parameter.
        /// </summary>
        public string GetRawValue(ICustomParameter parameter)
        {
            string value = string.Empty;

            try
            {
                lock (this.accessLock)
                {
                    var param = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameter.Id);
                    if (param != null)
                    {
                        value = param.MinimumValue.ToString();
                    }
                }
            }
            catch (Exception)
            {
            }

            return value;
        }
    }
}
