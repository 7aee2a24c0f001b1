/*
 * Checks a drive's Profinet-related settings against the device parameter data set and reconciles
 * them. Live values are read one parameter at a time over the owner's ReadParamsNonCons
 * communication service. DTM-side values go through a lazily resolved parameters-manager port into
 * the RAM configuration of the DeviceParameters model. When the two disagree, a dialog asks the
 * user to restart, continue or cancel. RestartDevice writes a single value over
 * WriteParamsNonCons, and the Update methods rewrite PRFD and PRFC in the data set.
 */
using System;
using System.Collections.Generic;
using CommonParametersManager;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace BriraTix.Identification
{
    public class ProfinetCompatibilityHandler
    {
        #region Constants

        /// <summary>
        /// RestartDevice writes RpValue to this address as a 16-bit value; both numbers are used as
        /// given.
        /// </summary>
        private const ushort ModeParmAdd = 1500;
        private const ushort RpValue = 21072;
        private const ushort O1CtParameterAddress = 3601;
        private const ushort PrfdParameterAddress = 64282;
        private const ushort PrfcParameterAddress = 64283;
        /// <summary>
        /// Numeric identification codes compared against raw ushort reads. The string constants
        /// below must hold the same numbers, because several checks compare ushort.ToString()
        /// output.
        /// </summary>
        private const ushort IdentificationProfinetV1Value = 37;
        private const ushort IdentificationProfinetV2Value = 40;
        private const int PrfdArrayPosition = 31;

        private const string IdentificationProfinetV1 = "37";
        private const string IdentificationProfinetV2 = "40";
        /// <summary>
        /// PRFC values as the drive reports them, in decimal text. The DTM side is compared with
        /// enumeration texts instead, in IsDriveAndDevicePrfcEqual.
        /// </summary>
        private const string PrfcNormalMode = "0";
        private const string PrfcCompatibleMode = "1";

        #endregion

        #region Members

        private readonly SystemDeviceBrick _systemDevice;
        private readonly IDeviceBrick _deviceBrick;
        private IDtmParametersManagerPort _mPs3PmPort;

        #endregion

        #region Properties

        private IDtmParametersManagerPort PmPort
        {
            get
            {
                // Resolves the port on first use and again after the cached port reports Released.
                // If the model element is missing, the previous value, whether null or the
                // released port, is returned unchanged. This requires the owner to be a
                // SystemDeviceBrick, since _systemDevice is dereferenced here without a null
                // check.
                if ((_mPs3PmPort == null && _systemDevice.Kernel != null) ||
                    (_mPs3PmPort != null && _mPs3PmPort.Released))
                {
                    if (_systemDevice.Kernel != null &&
                        _systemDevice.Kernel.ElementsProvider.ContainsElement(_systemDevice.Kernel.DomainId +
                                                                              "#DEV#Drive#DeviceModule.CD.ParameterModel"))
                    {
                        _mPs3PmPort = _systemDevice.Kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>
                            (_systemDevice.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ParameterModel").parameterManagerPort as IDtmParametersManagerPort;
                    }
                }

                return _mPs3PmPort;
            }
        }

        #endregion

        #region Constructor

        public ProfinetCompatibilityHandler(IDeviceBrick serviceOwner)
        {
            // Null when the owner is not a SystemDeviceBrick. Drive reads still work through
            // _deviceBrick, but PmPort and the dialogs depend on this field.
            _systemDevice = serviceOwner as SystemDeviceBrick;
            _deviceBrick = serviceOwner;
        }

        #endregion

        #region Public Methods

        /// <summary>
        /// Analyze incompatibility between device's url and drive values
        /// </summary>
        /// <param name="isRestartRequired"></param>
        /// <param name="dialogBoxMessage"></param>
        /// <returns>
        /// click on no button returns false in order to discard the usage of dataset
        /// </returns>
        public bool CheckDeviceCompatibility(out bool isRestartRequired, string dialogBoxMessage)
        {
            // Defaults to continue: with a consistent drive the result stays true and no dialog is
            // shown.
            bool result = true;
            isRestartRequired = false;

            //Check for drive's inconsistent state
            if (!IsDriveConsistent())
                result = GetUserChoice(out isRestartRequired, dialogBoxMessage);

            return result;
        }

        /// <summary>
        /// Analyse incompatibility between device/DTM url and drive/device values
        /// </summary>
        /// <param name="isRestartRequired"></param>
        /// <param name="dialogBoxMessage"></param>
        /// <returns>
        /// click on no button returns false in order to discard the usage of dataset
        /// </returns>
        public bool CheckDtmAndDeviceCompatibility(out bool isRestartRequired, string dialogBoxMessage)
        {
            // The drive's PRFC arrives as decimal text while the DTM's PRFC is an enumeration
            // text. A null DTM value, from a missing port, model or parameter, never counts as a
            // mismatch.
            string stringValueFromDrive = GetValueFromDrive(PrfcParameterAddress).ToString();
            string dtmPrfcValue = GetDtmParameterValue("PRFC");

            ushort prfdValue = GetValueFromDrive(PrfdParameterAddress);
            string prfdDtmValue = prfdValue.ToString();

            isRestartRequired = false;
            bool result = true;

            //Check for drive's inconsistent state
            if ((!string.IsNullOrEmpty(prfdDtmValue))
                && (prfdDtmValue == IdentificationProfinetV2)
                && !IsDriveAndDevicePrfcEqual(stringValueFromDrive, dtmPrfcValue))
            {
                // Example: with PRFD read as 40, drive PRFC 1 and DTM PRFC NORM, the user is
                // asked. With PRFD 0 no dialog appears, whatever PRFC holds.
                result = GetUserChoice(out isRestartRequired, dialogBoxMessage);
            }

            return result;
        }

        /// <summary>
        /// Restart the device.
        /// </summary>
        public void RestartDevice()
        {
            Dictionary<ushort, WriteParamArgs> writeParamArgs = new Dictionary<ushort, WriteParamArgs>
            {
                {
                    ModeParmAdd, new WriteParamArgs
                    {
                        type = eType.eFormat16,
                        value = RpValue
                    }
                }
            };

            // The null-conditional calls make this a no-op without a device or protocols manager,
            // and the service result is ignored.
            _deviceBrick?.ProtocolsManager?.ExecuteCommunicationService("WriteParamsNonCons", new object[] { writeParamArgs });
        }

        /// <summary>
        /// To get compatibility mode from drive
        /// </summary>
        /// <returns></returns>
        public bool IsDriveInCompatibleMode()
        {
            bool result = false;
            // Two separate reads. A failed read yields 0, which makes the result false.
            string O1ct = GetValueFromDrive(O1CtParameterAddress).ToString();
            string prfdValue = GetValueFromDrive(PrfdParameterAddress).ToString();

            // True only for O1CT 37 with PRFD 40. The overload further down applies the same rule
            // to values already read.
            if ((O1ct == IdentificationProfinetV1) && (prfdValue == IdentificationProfinetV2))
                result = true;

            return result;
        }

        /// <summary>
        /// Checks for the V2 board
        /// </summary>
        /// <returns></returns>
        public bool IsProfinetV2BoardUsed()
        {
            bool statementIsTrue = false;

            if (_systemDevice != null)
            {
                // The board identification comes from the current topology through the system
                // device's ParametersManager, not through PmPort.
                IAttribute attribute =
                    _systemDevice.ParametersManager.GetAttribute(
                        "MDL#Topology|CFG#System_Current|CFG#Drive_Current|CFG#OB1_Current|PRM#OB1_Identification|ATB#OB1_Name");

                if (attribute != null)
                {
                    var value = attribute.AsString();
                    // A substring match, so any name containing the literal counts. A null value
                    // gives false.
                    if (value?.Contains("VW3A3647") == true)
                    {
                        statementIsTrue = true;
                    }
                }
            }

            return statementIsTrue;
        }

        /// <summary>
        /// If topology is STARTER PLUS + PROFINET V1/V2 else it returns true
        /// </summary>
        /// <param name="deviceCompatData"></param>
        /// <param name="driveCompatData"></param>
        /// <returns></returns>
        public bool CheckDynamicTopologyForProfinetV2(ushort[] deviceCompatData, ushort[] driveCompatData)
        {
            bool result = true;

            // Examined only when either array holds 0x0011 at index 7; otherwise the result stays
            // true. Both arrays need at least 32 entries because index 31 is read.
            if ((deviceCompatData[7] == 0x0011) || (driveCompatData[7] == 0x0011))
            {
                // Example: the device array holds 0x0011 at index 7, drive[31] is 40 and
                // device[31] is 37, so the result is false. If both hold 40, it stays true.
                if (((driveCompatData[PrfdArrayPosition] == IdentificationProfinetV2Value) && (deviceCompatData[PrfdArrayPosition] == IdentificationProfinetV1Value)) ||
                        ((driveCompatData[PrfdArrayPosition] == IdentificationProfinetV1Value) && (deviceCompatData[PrfdArrayPosition] == IdentificationProfinetV2Value)))
                {
                    result = false;
                }
            }

            return result;
        }

        /// <summary>
        /// Updates PRFD and PRFC parameters according to the detected Profinet board
        /// </summary>
        /// <param name="driveTopologyInfo"></param>
        public void UpdateProfinetV2RelatedParameters(TopologyInfo driveTopologyInfo)
        {
            //Update Profinet V2 section parameters
            SetDtmParameterValue("PRFD", driveTopologyInfo.ProfinetDetectedBoard);

            //Compatible mode for PRFC
            const ushort prfcCompatibleMode = 1;

            //Update PRFC parameter
            if (driveTopologyInfo.ProfinetDetectedBoard == IdentificationProfinetV1Value)
                SetDtmParameterValue("PRFC", prfcCompatibleMode);
        }

        /// <summary>
        /// To check if drive is in compatible mode
        /// </summary>
        /// <param name="O1CTValue"></param>
        /// <param name="PRFDValue"></param>
        /// <returns></returns>
        public bool IsDriveInCompatibleMode(ushort O1CTValue, ushort PRFDValue)
        {
            bool result = false;
            // Same rule as the parameterless overload, applied to values already read: PRFD 40
            // together with O1CT 37.
            if ((PRFDValue == IdentificationProfinetV2Value) && (O1CTValue == IdentificationProfinetV1Value))
                result = true;

            return result;
        }

        #endregion

        #region Internal Methods

        private bool GetUserChoice(out bool isRestartRequired, string dialogBoxMessage)
        {
            bool result = true;
            isRestartRequired = false;

            // With no system device, the null-conditional chain yields null, and the method
            // returns true with no restart.
            object[] userChoice =
                _systemDevice?.functionManager.DisplayComplexDialogBox("DriveInInconsistentStateOnlineDialogBox", new object[] { dialogBoxMessage });

            if (userChoice != null && userChoice.Length > 0)
            {
                // Answer texts must match exactly. Restart keeps the result true and sets the
                // restart flag. Cancel returns false. Any other answer continues without a
                // restart.
                if (userChoice[0].ToString() == "Restart")
                {
                    isRestartRequired = true;
                }
                else if (userChoice[0].ToString() == "Cancel")
                {
                    result = false;
                }
            }

            return result;
        }

        //Get the value of DTM parameter whose id is paramId
        private string GetDtmParameterValue(string paramId)
        {
            // Any link in the chain of port, DeviceParameters model, RAM configuration, parameter
            // and Value attribute may be missing. The first missing link ends the lookup with
            // null.
            IDtmParametersManagerPort port = PmPort;
            if (port == null)
                return null;

            var model = port.GetModel("DeviceParameters");
            if (model == null)
                return null;

            var conf = model.GetConfiguration("RAM");
            if (conf == null)
                return null;

            var parameter = conf.GetParameter(paramId);
            if (parameter == null)
                return null;

            var attribute = parameter.GetAttribute("Value");
            if (attribute == null)
                return null;

            return attribute.AsString();
        }

        //Set the value of DTM parameter whose id is paramId
        private void SetDtmParameterValue(string paramId, ushort value)
        {
            var port = PmPort;
            if (port == null)
                return;

            var model = port.GetModel("DeviceParameters");
            if (model == null)
                return;

            var conf = model.GetConfiguration("RAM");
            if (conf == null)
                return;

            var parameter = conf.GetParameter(paramId);
            if (parameter == null)
                return;

            var attribute = parameter.GetAttribute("Value");
            if (attribute == null)
                return;

            // Writes the ushort through the Value attribute. A missing link in the chain above
            // drops the write without notice.
            attribute.ChangeFrom(this, value, true);
        }

        // Returns the drive consistency
        private bool IsDriveConsistent()
        {
            bool result = true;

            string stringValueFromDrive = GetValueFromDrive(O1CtParameterAddress).ToString();
            string stringValuePrfdParameter = GetValueFromDrive(PrfcParameterAddress).ToString();

            // Three reads per call. A failed read returns 0, so an unreadable PRFD counts as
            // consistent.
            ushort prfdValue = GetValueFromDrive(PrfdParameterAddress);
            string prfdDtmValue = prfdValue.ToString();

            //Check for drive's inconsistent state
            if ((!string.IsNullOrEmpty(prfdDtmValue))
                && (prfdDtmValue == IdentificationProfinetV2))
            {
                // The drive is inconsistent when PRFD is 40 and either PRFC 1 meets O1CT 40 or
                // PRFC 0 meets O1CT 37. For example, PRFD 40, PRFC 0 and O1CT 37 returns false.
                // stringValuePrfdParameter holds the value read at PrfcParameterAddress.
                if ((stringValuePrfdParameter == PrfcCompatibleMode && stringValueFromDrive == IdentificationProfinetV2) ||
                    (stringValuePrfdParameter == PrfcNormalMode && stringValueFromDrive == IdentificationProfinetV1))
                {
                    result = false;
                }
            }

            return result;
        }

        // Returns value from the drive
        private ushort GetValueFromDrive(ushort parameterAddress)
        {
            ushort readValue = 0;

            object[] parameters = new object[] { parameterAddress };
            object[] readParamResult = _deviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", parameters);

            // Returns 0 unless the service answers with two elements, the first being a true bool.
            // Only the first entry of the read results is used.
            if ((readParamResult != null) && (readParamResult.Length == 2))
            {
                if (readParamResult[0] is bool && (bool)readParamResult[0])
                {
                    ReadParamResult[] valueFromDrive = ((ReadParamResult[])readParamResult[1]);

                    if (valueFromDrive != null)
                    {
                        readValue = (ushort)valueFromDrive[0].value;
                    }
                }
            }

            return readValue;
        }

        private bool IsDriveAndDevicePrfcEqual(string drivePRFC, string dtmPRFC)
        {
            bool result = true;

            // Only these two pairs count as unequal. Any other combination, including a null DTM
            // value, is treated as equal.
            if ((drivePRFC == PrfcCompatibleMode && dtmPRFC == "NORM") ||
                (drivePRFC == PrfcNormalMode && dtmPRFC == "CPNT"))
            {
                result = false;
            }

            return result;
        }

        public void UpdateProfinetV2Module()
        {
            try
            {
                // O1CT is read from the data set as text. Values other than the three handled
                // below leave PRFD and PRFC untouched, and any exception is swallowed.
                string O1CT = this.GetDtmParameterValue("O1CT");

                if (O1CT == "PNT2")
                {
                    this.SetDtmParameterValue("PRFD", 40); //V2 Communication board
                    this.SetDtmParameterValue("PRFC", 0);  //Normal Mode
                }
                else if (O1CT == "PNT")
                {
                    this.SetDtmParameterValue("PRFD", 0); //none Communication board
                    this.SetDtmParameterValue("PRFC", 1); // PRFC to Compatible mode
                }
                else if (O1CT == "NO")
                {
                    this.SetDtmParameterValue("PRFD", 0); //none Communication board
                    this.SetDtmParameterValue("PRFC", 0);  //Normal Mode
                }
            }
            catch (Exception)
            {
            }
        }

        #endregion

    }
}
