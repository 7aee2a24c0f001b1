namespace AtsOptimumParameterManager.ParameterValueHandlers
{
    using System;
    using AtsOptimumParameterManager.OperationHandlers;
    using CommonParameterTemplates;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// The ATS parameter set maximum value handler module.
    /// </summary>
    public class ParameterMaximumValueHandler
    {
        /// <summary>
        /// The gpHandler object
        /// </summary>
        private readonly GpHandler gpHandlerObj;

        /// <summary>
        /// The access lock
        /// </summary>
        private readonly object accessLock = new object();

        /// <summary>
        /// Initializes a new instance of the <see cref="ParameterMaximumValueHandler"/> class.
        /// </summary>
        /// <param name="gpHandler">The gp object.</param>
        public ParameterMaximumValueHandler(GpHandler gpHandler)
        {
            // A null handler fails here at construction rather than on first use.
            this.gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
        }

        /// <summary>
        /// Gets the maximum value.
        /// </summary>
        /// <param name="parameterId">The parameter identifier.</param>
        /// <returns>The value</returns>
        public long GetValue(string parameterId)
        {
            long maximumValue = 0;

            try
            {
                lock (this.accessLock)
                {
                    // Returns 0 for unknown parameters or on error, so callers cannot tell 0 from
                    // a missing value.
                    maximumValue = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameterId)?.MaximumValue ?? maximumValue;
                }
            }
            catch (Exception)
            {
            }

            return maximumValue;
        }

        /// <summary>
        /// Updates the maximum value.
        /// </summary>
        /// <param name="deviceParameter">The parameter.</param>
        public void UpdateValue(DeviceParameter deviceParameter)
        {
            try
            {
                lock (this.accessLock)
                {
                    if (deviceParameter != null)
                    {
                        deviceParameter.DisplayedMaxValue = this.GetDisplayValue(deviceParameter);
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets the raw value of a parameter.
        /// </summary>
        /// <param name="parameter">The parameter.</param>
        /// <returns>The raw value</returns>
        public string GetRawValue(ICustomParameter parameter)
        {
            string rawValue = string.Empty;
            try
            {
                lock (this.accessLock)
                {
                    // Uses parameter.Id directly, not the Mnemo used for linked parameters.
                    // Returns null for an unknown parameter and an empty string on exception.
                    rawValue = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(parameter.Id)?.MaximumValue.ToString();
                }
            }
            catch (Exception)
            {
            }

            return rawValue;
        }

        /// <summary>
        /// Gets the display value of the specified parameter.
        /// </summary>
        /// <param name="deviceParameter">The parameter.</param>
        /// <returns>The display value</returns>
        public string GetDisplayValue(DeviceParameter deviceParameter)
        {
            string displayString = string.Empty;

            try
            {
                lock (this.accessLock)
                {
                    if (deviceParameter != null)
                    {
                        string paramId = deviceParameter.HasLinkedAttributes()
                            ? deviceParameter.Mnemo
                            : deviceParameter.Id;
                        var typedParameterInfo = this.gpHandlerObj.Ps3Interpreter.GetParameterInfo(paramId);
                        if (typedParameterInfo != null)
                        {
                            // Only numeric and mixed types get a maximum; other types keep an
                            // empty string, plus the unit if one is defined.
                            switch (typedParameterInfo.Type)
                            {
                                case AtsOptimumDtmModel.AtlasParameter.EnumType.Numeric:
                                case AtsOptimumDtmModel.AtlasParameter.EnumType.Mixed:
                                    displayString = this.gpHandlerObj.Ps3Interpreter.TransformRealValueToDisplayedValue(typedParameterInfo.Mnemo, typedParameterInfo.MaximumValue);
                                    break;
                            }

                            // The interpreter's Unit only decides whether a unit is shown; the
                            // text comes from UnitLabel. Trim avoids a stray space when either
                            // part is empty.
                            if (!string.IsNullOrEmpty(typedParameterInfo.Unit))
                            {
                                displayString = (displayString + " " + deviceParameter.UnitLabel).Trim();
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
            }

            return displayString;
        }
    }
}
