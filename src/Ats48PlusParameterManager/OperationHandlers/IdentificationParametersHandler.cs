/*
 * Reads drive identification values from the system device's Topology model and copies them into
 * the current configuration. The constructor locates the Drive_Identification parameter once,
 * under System_Temp and Drive_Temp. GetValue and GetFirmwareVersionInformation read its
 * attributes, giving 0 or an empty string when an attribute is missing.
 * UpdateIdentificationParameters writes each value into the "Value" attribute of the configuration
 * parameter with the same code. An O1CT update also adjusts the communication frame size and may
 * trigger the Profibus ADRC update.
 */
using System;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Parameters;
using Ats48PlusParameterManager.OptionBoardParametersHandlers;

namespace Ats48PlusParameterManager.OperationHandlers
{
    public class IdentificationParametersHandler
    {
        private IParameter _driveIdentificationParam;
        private readonly GpHandler _gpHandlerObj;

        /// <summary>
        /// Constructor for IdentificationParametersHandler
        /// </summary>
        public IdentificationParametersHandler(GpHandler gpHandler)
        {
            // A null GpHandler fails at construction, because the lookup below dereferences it.
            _gpHandlerObj = gpHandler ?? throw new NullReferenceException("GpHandler object can not be null.");
            InitializeIdentificationParameter();
        }

        #region Public Functions
        /// <summary>
        /// Gets the value of Identification Parameter.
        /// </summary>
        /// <param name="paramCode"></param>
        /// <returns></returns>
        public ushort GetValue(string paramCode)
        {
            // Any missing attribute, unparsable text or out-of-range number yields 0. For example
            // "70000" exceeds ushort, TryParse fails, and 0 is returned.
            ushort value = 0;
            try
            {
                IAttribute sourceAttr = _driveIdentificationParam?.GetAttribute(paramCode);
                if (sourceAttr != null)
                {
                    ushort.TryParse(sourceAttr.AsString(), out value);
                }
            }
            catch (Exception e)
            {
            }

            return value;
        }

        /// <summary>
        /// Informs GP handler about changes in Identification Parameter.
        /// </summary>
        public void UpdateIdentificationParameters(bool onlyReferenceChanged = false)
        {
            // The reference-only mode refreshes five codes; VGP is added only for a full update.
            UpdateIdentificationParameter("NCD", onlyReferenceChanged);
            UpdateIdentificationParameter("SCAL", onlyReferenceChanged);
            UpdateIdentificationParameter("O1CT", onlyReferenceChanged);
            UpdateIdentificationParameter("O1CG", onlyReferenceChanged);
            UpdateIdentificationParameter("PWVU", onlyReferenceChanged);
            if (!onlyReferenceChanged)
            {
                UpdateIdentificationParameter("VGP", onlyReferenceChanged);
            }
        }

        private void UpdateIdentificationParameter(string parameterId, bool updateOnlyForReferenceChanged)
        {
            IAttribute identificationAttr =
                _gpHandlerObj.GetCurrentConfiguration()
                    ?.GetParameter(parameterId)?
                    .GetAttribute("Value");

            if (identificationAttr != null)
            {
                // For a reference-only O1CT change, the value comes from the interpreter's current
                // value cast to ushort, not from the stored drive identification.
                if (updateOnlyForReferenceChanged && parameterId.Equals("O1CT"))
                {
                    var value = (ushort) _gpHandlerObj.ParamValueHandler.GetCurrentValue(parameterId);
                    identificationAttr.ChangeFrom(this, value, true);
                }
                else
                {
                    // The identification attribute name is the code with a "Drive_" prefix; for
                    // example "SCAL" reads "Drive_SCAL".
                    var value = GetValue($"Drive_{parameterId}");
                    identificationAttr.ChangeFrom(this, value, true);
                }
            }

            // These run after the O1CT value is written, because both read it back as a string
            // from the same attribute.
            if (parameterId == "O1CT" && identificationAttr != null && _gpHandlerObj.GetSystemDevice() != null)
            {
                SetCommunicationFrameSize(identificationAttr);
                UpdateForProfibusDpv1Parameter(identificationAttr);
            }
        }

        /// <summary>
        /// Gets the VGP Parameter value.
        /// </summary>
        public string GetFirmwareVersionInformation(string vgpValue)
        {
            // Returns an empty string when the identification parameter, the named attribute or
            // the read fails.
            string value = string.Empty;
            try
            {
                IAttribute sourceAttr = _driveIdentificationParam?.GetAttribute(vgpValue);
                if (sourceAttr != null)
                {
                    value = sourceAttr.AsString();
                }
            }
            catch (Exception e)
            {
            }

            return value;
        }
        #endregion
        #region Private Functions

        /// <summary>
        /// Reduced frame size is requested only when O1CT reads "PNT"; any other value requests the
        /// normal size. Nothing happens when the device brick is not a DeviceBrick.
        /// </summary>
        private void SetCommunicationFrameSize(IAttribute identificationAttr)
        {
            var deviceBrick = _gpHandlerObj.GetDtmDeviceBrick() as RENLAVO.SysDev.Architecture.DeviceBrick;
            if (deviceBrick != null)
            {
                if (identificationAttr.AsString() == "PNT")
                {
                    deviceBrick.ProtocolsManager.SetCommunicationFrameSizeReduced(true);
                    return;
                }

                deviceBrick.ProtocolManager.SetCommunicationFrameSizeReduced(false);
            }
        }

        /// <summary>
        /// This function updates ADRC parameter if PBS option board parameter is identified.
        /// </summary>
        private void UpdateForProfibusDpv1Parameter(IAttribute identificationAttr)
        {
            // Creates a new Profibus handler on each "PBS" match and asks it to update ADRC.
            if (identificationAttr.AsString() == "PBS")
            {
                ProfibusDPVParameterHandler profibusHandler = new ProfibusDPVParameterHandler(_gpHandlerObj);
                profibusHandler.UpdateADRCParameter();
            }
        }

        /// <summary>
        /// If any level of the chain is missing, the field stays null, and the getters then return
        /// 0 or an empty string.
        /// </summary>
        private void InitializeIdentificationParameter()
        {
            IConfiguration driveTopoConfig = _gpHandlerObj?.GetSystemDeviceParameterManagerPort()
                ?.GetModel("Topology")
                ?.GetConfiguration("System_Temp")
                ?.GetSubConfiguration("Drive_Temp");
            _driveIdentificationParam = driveTopoConfig?.GetParameter("Drive_Identification");
        }

        #endregion
    }
}
