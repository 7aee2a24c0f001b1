namespace AtsBasicParameterManager.ParameterValueHandlers
{
    using System;

    using CommonParameterTemplates;

    using AtsBasicParameterManager.OperationHandlers;

    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Reads parameter maximum values from the Ps3 interpreter. Its lock is separate from the
    /// display handler's lock.
    /// </summary>
    public class ParameterMaximumValueHandler
    {
        private readonly GpHandler gpHandlerObj;

        private readonly object accessLock = new object();

        /// <summary>
        /// Initializes a new instance of the ParameterMaximumValueHandler class.
        /// </summary>
        /// <param name="gpHandler">The gp handler object reference.</param>
        public ParameterMaximumValueHandler(GpHandler gpHandler)
        {
            this.gpHandlerObj = gpHandler
                                ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /// <summary>
        /// Gets the parameter maximum value using the parameter id.
        /// </summary>
        /// <param name="parameterId">The parameter id.</param>
        /// <returns>Returns the parameter maximum value.</returns>
        public long GetValue(string parameterId)
        {
            // Returns 0 for an unknown parameter or on any failure, which cannot be told apart
            // from a real maximum of 0.
            long maximumValue = 0;

            try
            {
                lock (this.accessLock)
                {
                    maximumValue = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameterId)?.MaximumValue ?? maximumValue;
                }
            }
            catch (Exception)
            {
            }

            return maximumValue;
        }

        /// <summary>
        /// Updates the parameter maximum value in a thread safe way.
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
                        // This locks the display handler's accessLock while holding this handler's
                        // lock. The same order is followed in ParameterMinimumValueHandler.
                        deviceParameter.DisplayedMaxValue = this.gpHandlerObj.ParamDisplayValueHandler.GetDisplayValue(deviceParameter);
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
                        value = param.MaximumValue.ToString();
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
