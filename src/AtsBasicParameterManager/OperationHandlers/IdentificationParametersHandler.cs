using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;
using System;

namespace AtsBasicParameterManager.OperationHandlers
{
    /// <summary>
    /// Identification Parameters Handler class.
    /// </summary>
    public class IdentificationParametersHandler
    {
        private IParameter _driveIdentificationParam;

        private readonly GpHandler _gpHandlerObj;

        /// <summary>
        /// updates the identification parameters to GP.
        /// </summary>
        /// <param name="parameterId">carries the parameter Id.</param>
        private void UpdateIdentificationParameter(string parameterId)
        {
            // The value is written only if the parameter exists in the current configuration; its
            // source attribute carries the "Drive_" prefix, for example NCD is read from
            // Drive_NCD.
            var paramAttribute = _gpHandlerObj.GetCurrentConfiguration()?.GetParameter(parameterId)?.GetAttribute("Value");
            if (paramAttribute != null)
            {
                var paramValue = GetValue("Drive_" + parameterId);
                paramAttribute.ChangeFrom(this, paramValue, true);
            }
        }

        /// <summary>
        /// Initializes the identification parameters.
        /// </summary>
        private void InitializeIdentificationParameter()
        {
            var topologyModel = _gpHandlerObj?.GetSystemDeviceParameterManagerPort()?.GetModel("Topology");
            var systemTempConfig = topologyModel?.GetConfiguration("System_Temp");
            var driveTempConfig = systemTempConfig?.GetSubConfiguration("Drive_Temp");

            // The field stays null if any level of the topology path is missing, and GetValue then
            // returns 0.
            _driveIdentificationParam = driveTempConfig?.GetParameter("Drive_Identification");
        }

        /// <summary>
        /// Initialize a new instance of the <see cref="IdentificationParametersHandler"/> class.
        /// </summary>
        /// <param name="gpHandler">Gp Handler object.</param>
        public IdentificationParametersHandler(GpHandler gpHandler)
        {
            this._gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
            // The lookup runs once here, so topology changes made later are not seen by this
            // instance.
            InitializeIdentificationParameter();
        }

        /// <summary>
        /// Gets value for the given parameter.
        /// </summary>
        /// <param name="paramCode">Parameter Code.</param>
        /// <returns>Value of identification Parameter.</returns>
        public ushort GetValue(string paramCode)
        {
            // Both a missing attribute and text that does not parse give 0. For example, "70000"
            // is out of the ushort range and yields 0.
            ushort identificationParamValue = 0;

            try
            {
                var param = _driveIdentificationParam?.GetAttribute(paramCode);
                if (param != null)
                {
                    ushort.TryParse(param.AsString(), out identificationParamValue);
                }
            }
            catch (Exception)
            {
            }

            return identificationParamValue;
        }

        /// <summary>
        /// Updates the device identification parameters.
        /// </summary>
        public void UpdateDeviceIdentificationParameters()
        {
            UpdateIdentificationParameter("NCD");
            UpdateIdentificationParameter("SCAL");
            UpdateIdentificationParameter("PWVU");
        }

        /// <summary>
        /// Updates the firmware identification parameters.
        /// </summary>
        public void UpdateFirmwareIdentificationParameter()
        {
            UpdateIdentificationParameter("VGP");
        }

        /// <summary>
        /// Gets the firmware version information to be displayed to the user.
        /// </summary>
        /// <param name="vgpValue">Firmware Information parameter Code.</param>
        /// <returns>Firmware version information.</returns>
        public string GetFirmwareVersionInformation(string vgpValue)
        {
            var fwInformation = string.Empty;

            try
            {
                var param = _driveIdentificationParam?.GetAttribute(vgpValue);
                if (param != null)
                {
                    fwInformation = param.AsString();
                }
            }
            catch (Exception)
            {
            }

            // An empty string is returned when the attribute is missing or reading it throws.
            return fwInformation;
        }
    }
}
