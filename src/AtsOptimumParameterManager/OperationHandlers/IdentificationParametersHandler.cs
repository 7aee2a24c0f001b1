/*
 * Fills identification parameters of the current configuration from the Drive_Identification
 * parameter of the Topology model, which the constructor finds once through the owning GpHandler.
 * UpdateIdentificationParameters updates the codes NCD, SCAL, O1CT, O1CG and PWVU, plus VGP on a
 * full update. GetValue and GetFirmwareVersionInformation read single attributes of that drive
 * parameter for other callers, such as the GP initialization in RamConfigGpHandler. For O1CT the
 * handler also turns off the reduced communication frame size and, when the identification reads
 * PBS, updates the Profibus DPV1 parameters.
 */
using System;
using AtsOptimumParameterManager.OptionBoardParametersHandlers;
using RENLAVO.FM;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Parameters;

namespace AtsOptimumParameterManager.OperationHandlers
{
    /// <summary>
    ///     Class to handle identification parameter of onboard
    /// </summary>
    public class IdentificationParametersHandler
    {
        #region Global Members

        /// <summary>
        /// Set once in the constructor. It stays null when any step of the Topology lookup is
        /// missing, and then GetValue returns 0 and GetFirmwareVersionInformation returns null.
        /// </summary>
        private IParameter _driveIdentificationParam;
        private readonly GpHandler _gpHandlerObj;

        #endregion

        #region Private Methods

        /// <summary>
        /// Updates the identification parameter value.
        /// </summary>
        private void UpdateIdentificationParameter(string parameterId, bool updateOnlyForReferenceChanged)
        {
            //Get attribute of identification parameter
            IAttribute attrIdentification = _gpHandlerObj.GetCurrentConfiguration()?.GetParameter(parameterId)?.GetAttribute("Value");
            // A code with no Value attribute, or no current configuration at all, is skipped
            // without error, and so is the O1CT follow-up below.
            if (attrIdentification != null)
            {
                //update identification parameter for reference changed
                if (updateOnlyForReferenceChanged && parameterId.Equals("O1CT"))
                {
                    // In reference-changed mode O1CT takes the value the GP side already holds,
                    // read through ParamValueHandler and cast to ushort, not the drive
                    // identification value. The other codes still take the drive value.
                    var o1ctValue = (ushort)_gpHandlerObj.ParamValueHandler.GetCurrentValue(parameterId);
                    attrIdentification.ChangeFrom(this, o1ctValue, true);
                }
                else
                {
                    // For example, code SCAL reads attribute Drive_SCAL; a missing or unparsable
                    // attribute gives 0, and that 0 is written.
                    var paramValue = GetValue("Drive_" + parameterId);
                    attrIdentification.ChangeFrom(this, paramValue, true);
                }
            }
            //for O1CT, restore the full communication frame size
            if (parameterId == "O1CT" && attrIdentification != null)
            {
                // Both follow-ups run only for O1CT and only after the value change above, so the
                // Profibus check tests the new O1CT value. A device brick of another type skips
                // only the frame size reset.
                var deviceBrick = _gpHandlerObj.GetDtmDeviceBrick() as DeviceBrick;
                if (deviceBrick != null)
                {
                    deviceBrick.ProtocolManager.SetCommunicationFrameSizeReduced(false);
                }

                //update profibus parameter according to identification value
                UpdateForProfibusDpv1Parameter(attrIdentification);
            }
        }

        /// <summary>
        /// Init Identification parameter.
        /// </summary>
        private void InitializeIdentificationParameter()
        {
            // Each step is null-conditional, so a missing Topology model, System_Temp
            // configuration or Drive_Temp sub-configuration leaves the result null rather than
            // throwing.
            var identificationParam =
                _gpHandlerObj?.GetSystemDeviceParameterManagerPort()?.GetModel("Topology")?
                    .GetConfiguration("System_Temp")?.GetSubConfiguration("Drive_Temp");

            _driveIdentificationParam = identificationParam?.GetParameter("Drive_Identification");
        }
        #endregion

        #region Internal Methods

        /// <summary>
        /// Class constructor
        /// </summary>
        public IdentificationParametersHandler(GpHandler gpHandler)
        {
            if (gpHandler == null)
                throw new NullReferenceException("GpHandler object can not be null.");

            // The handler must be stored before the lookup, because the lookup reaches the
            // Topology model through it.
            _gpHandlerObj = gpHandler;
            InitializeIdentificationParameter();

        }

        public ushort GetValue(string paramCode)
        {
            ushort value = 0;
            try
            {
                var attr = _driveIdentificationParam?.GetAttribute(paramCode);
                if (attr != null)
                {
                    // TryParse sets value to 0 on failure, so text such as "70000" (above
                    // ushort.MaxValue) or "abc" returns 0, the same as a missing attribute.
                    ushort.TryParse(attr.AsString(), out value);
                }
            }
            catch (Exception)
            {
            }
            return value;

        }
        /// <summary>
        /// Update identification parameter
        /// </summary>
        public void UpdateIdentificationParameters(bool onlyReferenceChanged = false)
        {
            // An exception on any code stops the rest and is swallowed; for example, a failure on
            // O1CT leaves O1CG, PWVU and VGP unchanged.
            try
            {
                UpdateIdentificationParameter("NCD", onlyReferenceChanged);
                UpdateIdentificationParameter("SCAL", onlyReferenceChanged);
                UpdateIdentificationParameter("O1CT", onlyReferenceChanged);
                UpdateIdentificationParameter("O1CG", onlyReferenceChanged);
                UpdateIdentificationParameter("PWVU", onlyReferenceChanged);
                // VGP is written only on a full update; a reference-changed update leaves it as it
                // is.
                if (!onlyReferenceChanged)
                {
                    UpdateIdentificationParameter("VGP", false);
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Gets firmware version information.
        /// </summary>
        /// <param name="vgpValue">Identification attribute code of the firmware version</param>
        /// <returns>Firmware information</returns>
        public string GetFirmwareVersionInformation(string vgpValue)
        {
            string info = string.Empty;
            try
            {
                IAttribute attr = _driveIdentificationParam?.GetAttribute(vgpValue);
                // Returns null, not the empty string, when the drive parameter or the attribute is
                // missing.
                info = attr?.AsString();
            }
            catch (Exception)
            {
            }

            return info;
        }
        #endregion

        #region Profibus DP V1 support handling

        /// <summary>
        /// Update the non-volatile settings of the Profibus DPV1 parameters
        /// </summary>
        /// <param name="identificationAttr"></param>
        private void UpdateForProfibusDpv1Parameter(IAttribute identificationAttr)
        {
            // Compared case-insensitively with the current culture, so "pbs" also matches; any
            // other value leaves the Profibus parameters untouched.
            if (string.Equals(identificationAttr.AsString(), "PBS", StringComparison.CurrentCultureIgnoreCase))
            {
                var handler = new ProfibusDPVParameterHandler(_gpHandlerObj);
                handler.UpdateADRCParameter();
            }
        }
        #endregion
    }
}
