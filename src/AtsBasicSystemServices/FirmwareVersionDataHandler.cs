/*
 * Reads the drive's firmware version over the ReadObjects communication service and compares it
 * with the versions listed in the firmware/reference configuration. It then writes the resolved
 * version into the identification parameters. The raw version is decoded as ASCII and reformatted
 * by BuildFirmwareVersion; the displayed version is read as a separate object.
 * ValidateDeviceFirmware and CheckForwardCompatibility decide whether an unsupported or newer
 * drive is accepted, asking the user through the system device's function manager dialogs. For a
 * VGP mismatch, the drive may be reset to factory settings and checked again. The configuration
 * reader is built once in the constructor and shared by these methods.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using ArchitectureLayer.Services;
using AtsBasicDtmModel.TopologyDataModel;
using AtsBasicSystemServices.Properties;
using AtsBasicSystemServices.ServiceHelper;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;
using RENLAVO.SysDev.System;
using DriveTransportServices.DriveTransportTypes;
using GUILibraryInterfaces.DialogBox;
using ParametersManager.Valorizations.Attributes;
using static AtsBasicSystemServices.ServiceHelper.CommonUtilities;

namespace AtsBasicSystemServices
{
    /// <summary>
    /// Drive firmware version data handler class
    /// </summary>
    public class FirmwareVersionDataHandler
    {
        private const ushort SoftwareVersionObjectId = 2;
        private const ushort DisplayedFirmwareObjectId = 130;
        /// <summary>
        /// Positions in the array passed to CheckForwardCompatibility: index 7 is compared with the
        /// highest supported VGP, and index 8 is the value checked next when that comparison fails.
        /// </summary>
        private const int VfdcIndex = 7;
        private const int CompatibleToolMinVersionIndex = 8;
        private readonly IDeviceBrick _deviceBrickInstance;
        private readonly SystemDeviceBrick _systemDeviceInstance;
        private readonly ReadFirmwareReferenceConfiguration _readFirmwareReferenceCollectionInfo;

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareVersionDataHandler"/> class.
        /// </summary>
        /// <param name="deviceBrick">device brick instance</param>
        /// <param name="systemDeviceBrick">system device brick instance</param>
        public FirmwareVersionDataHandler(IDeviceBrick deviceBrick, SystemDeviceBrick systemDeviceBrick)
        {
            _deviceBrickInstance = deviceBrick;
            _systemDeviceInstance = systemDeviceBrick;
            // deviceBrick must not be null, since its Kernel is read here without a null check.
            _readFirmwareReferenceCollectionInfo = new ReadFirmwareReferenceConfiguration(_deviceBrickInstance.Kernel);
        }

        /// <summary>
        /// Validates the device firmware.
        /// </summary>
        /// <returns>whether device firmware exists or not</returns>
        internal bool ValidateDeviceFirmware()
        {
            var isDtmAndDriveFirmwareAreConsistent = false;
            var deviceFWVersion = ReadDeviceFirmware();
            var firmwareVersionsInConf = GetSupportedFirmwareVersions();
            // Consistency needs an exact string match with a configured entry; e.g. a raw "0102"
            // read becomes "V1.2IEXX", and that exact text must appear in the list.
            if (firmwareVersionsInConf.Contains(deviceFWVersion))
            {
                isDtmAndDriveFirmwareAreConsistent = true;
            }
            else
            {
                // The ForwardCompatibility flag is looked up in the system device module's
                // extra-data parameter model by domain id; it is set to true below when the user
                // accepts an unsupported firmware.
                var forwardCompatibilityAttribute = _deviceBrickInstance.Kernel.ElementsProvider?.GetElement<ParametersManager.Architecture.ParametersManagerBrick>($"{_deviceBrickInstance.Kernel.DomainId}#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")?.GetElement("MDL#Environment|CFG#DeviceStates|PRM#ForwardCompatibility|ATB#value") as IAttribute;
                // If the function manager or kernel is missing, or the flag is already true, no
                // dialog is shown and the flag's value becomes the result; so once accepted, the
                // user is not asked again.
                if (((DeviceBrick)_systemDeviceInstance)?.functionManager != null && _deviceBrickInstance?.Kernel != null && !forwardCompatibilityAttribute.AsBoolean())
                {
                    // The last entry of the configured list is what the dialog reports as the
                    // maximum version.
                    var maxfirmware = firmwareVersionsInConf[firmwareVersionsInConf.Count - 1];
                    var result = ((DeviceBrick)_systemDeviceInstance).functionManager.DisplayComplexDialogBoxNoBorder("DeviceFirmwareCompatibilityInfomation", new object[] { Resource.MessageDriveFirmware, deviceFWVersion, maxfirmware });
                    // Acceptance needs a yes answer in a result array of at least two items; the
                    // flag is then persisted so later validations pass straight through the else
                    // branch.
                    if (result != null && result.Length > 1 && (DialogBoxResult)result[0] == DialogBoxResult.yes)
                    {
                        if (forwardCompatibilityAttribute != null)
                        {
                            forwardCompatibilityAttribute.ChangeFrom(this, true, true);
                        }

                        isDtmAndDriveFirmwareAreConsistent = true;
                    }
                }
                else
                {
                    isDtmAndDriveFirmwareAreConsistent = forwardCompatibilityAttribute.AsBoolean();
                }
            }

            return isDtmAndDriveFirmwareAreConsistent;
        }

        /// <summary>
        /// Update device firmware
        /// </summary>
        /// <param name="identificationParamHandler">identification parameter instance</param>
        /// <returns>whether device firmware updated or not</returns>
        internal bool UpdateFirmwareToTopology(IdentificationParamHandler identificationParamHandler)
        {
            var updated = false;
            try
            {
                var driveFirmware = ReadDeviceFirmware();
                var maxFirmvwareVersion = _readFirmwareReferenceCollectionInfo?.GetSupportedFirmwareVersions();
                // When the drive's version is not in the configured list, the highest configured
                // version is written instead; a null list leaves the value as read from the drive.
                if (maxFirmvwareVersion != null && !maxFirmvwareVersion.Contains(driveFirmware))
                {
                    // Versions are ordered by their numeric major and minor parts in a copy, so
                    // the configuration's list keeps its own order.
                    maxFirmvwareVersion = maxFirmvwareVersion.OrderBy(ParseFirmwareVersion).ToList();
                    // Example: ["V1.10IEXX","V1.9IEXX"] parse to 1.10 and 1.9, and ordering by
                    // Version puts 1.10 last, so it is chosen over a plain string sort. An empty
                    // list makes this index throw, which the catch turns into a false return.
                    driveFirmware = maxFirmvwareVersion[maxFirmvwareVersion.Count - 1];
                }

                // These are attribute names inside the identification parameter; UpdateParameter
                // silently ignores a name it cannot find.
                var firmwareParamName = "Drive_Firmware Version";
                var firmWareDisplayParamName = "Drive_Display Firmware Version";
                identificationParamHandler.UpdateParameter(firmwareParamName, driveFirmware);
                identificationParamHandler.UpdateParameter(firmWareDisplayParamName, ReadDisplayedDeviceFirmwareVersion());
                // Reached only if no step threw; any exception leaves updated false.
                updated = true;
            }
            catch (Exception)
            {
            }

            return updated;
        }

        /// <summary>
        /// Passes through the configuration reader's supported-version list that
        /// ValidateDeviceFirmware and UpdateFirmwareToTopology both work from.
        /// </summary>
        internal List<string> GetSupportedFirmwareVersions()
        {
            return _readFirmwareReferenceCollectionInfo?.GetSupportedFirmwareVersions();
        }

        /// <summary>
        /// Check forward compatibility
        /// </summary>
        /// <param name="driveCompatibilityData">driveCompatibilityData</param>
        /// <returns>false if the drive is too recent and is not accepted, true otherwise</returns>
        internal bool CheckForwardCompatibility(ushort[] driveCompatibilityData)
        {
            var isDtmAndDriveAreConsistent = true;

            // Reads the SupportedValues property of the drive VGP attribute, which the loop below
            // expects to be a List<string>.
            var supportedValues = _deviceBrickInstance?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_VGP|PPT#SupportedValues");
            var maxValueVgpSupported = 0;
            if (supportedValues != null)
            {
                foreach (string supportedVgpValue in supportedValues.AsObject() as List<string>)
                {
                    int value;
                    // Unparsable entries become 0 through TryParse and never raise the maximum;
                    // e.g. ["0","1","x"] gives 1, and with no supported values the maximum stays
                    // 0.
                    int.TryParse(supportedVgpValue, out value);
                    if (value > maxValueVgpSupported)
                    {
                        maxValueVgpSupported = value;
                    }
                }
            }

            // check if drive VGP is too recent for the DTM
            if (maxValueVgpSupported < driveCompatibilityData[VfdcIndex])
            {
                // compatible tool version that manage the drive vgp
                ushort compatibleDtmVgpRangeMax = driveCompatibilityData[CompatibleToolMinVersionIndex];
                // Example: supported maximum 1 and index 7 = 2; if index 8 is 1 no dialog is shown
                // and true is returned, and if index 8 is 2 the user is asked.
                if (maxValueVgpSupported < compatibleDtmVgpRangeMax)
                {
                    object[] result = ((DeviceBrick)_systemDeviceInstance)?.functionManager?.DisplayComplexDialogBoxNoBorder("UpwardCompError", new object[] { Resource.MessageDriveFirmware, Resource.CompatibilityErrorMessage, Resource.ForwardCompatibility_Warning });
                    // The index-8 value is passed as the starting value; it is replaced by a fresh
                    // device read if the factory reset succeeds.
                    isDtmAndDriveAreConsistent = DisplayDialogboxResult(result, isDtmAndDriveAreConsistent, compatibleDtmVgpRangeMax, maxValueVgpSupported);
                }
            }

            return isDtmAndDriveAreConsistent;
        }

        /// <summary>
        /// Reads device firmware.
        /// </summary>
        /// <returns>Device firmware</returns>
        internal string ReadDeviceFirmware()
        {
            string deviceFirmware = string.Empty;
            var objectIds = new object[] { SoftwareVersionObjectId };
            // The service answers with [bool status, ReadObjectResult[]]; any other shape, or a
            // missing protocols manager, leaves the empty string.
            object[] result = _deviceBrickInstance?.ProtocolsManager?.ExecuteCommunicationService("ReadObjects", objectIds);
            if (result != null && result.Length == 2 && result[0] is bool && result[1] is ReadObjectResult[])
            {
                ReadObjectResult[] results = (ReadObjectResult[])result[1];
                // Exactly one result with non-empty value bytes is required before decoding.
                if (results.Length == 1 && results[0].value != null && results[0].value.Length != 0)
                {
                    string deviceFwVersion = Encoding.ASCII.GetString(results[0].value);
                    deviceFirmware = BuildFirmwareVersion(deviceFwVersion);
                }
            }

            return deviceFirmware;
        }

        /// <summary>
        /// A yes answer resets the drive to factory settings. If the reset fails, an error is
        /// reported and false is returned. Otherwise the value is read from the device again and
        /// compared once more with the supported maximum. Any other answer, or a null result, gives
        /// false. The incoming value is kept when the recheck passes, or when _deviceBrickInstance
        /// is null.
        /// </summary>
        private bool DisplayDialogboxResult(object[] result, bool dtmAndDriveAreConsistent, ushort vfdcParamValue, int maxValueVgpSupported)
        {
            if (result != null && (DialogBoxResult)result[0] == DialogBoxResult.yes)
            {
                if (_deviceBrickInstance != null)
                {
                    var factorySettingHandler = new DeviceFactorySettingHandler(_deviceBrickInstance);
                    if (!factorySettingHandler.ExecuteFactorySettingsInDevice())
                    {
                        dtmAndDriveAreConsistent = false;
                        var errorMessage = Resource.ErrorResetToFactorySettings;
                        _deviceBrickInstance?.Kernel.ServicesManager.NotifyError(ErrorLevel.Error, errorMessage);
                    }
                    else
                    {
                        var compatibilityHandler = new CompatibilityDataHandler(_deviceBrickInstance, _systemDeviceInstance);
                        vfdcParamValue = compatibilityHandler.ReadVfdcParameterValueFromDevice();

                        // check condition again
                        if (maxValueVgpSupported < vfdcParamValue)
                        {
                            dtmAndDriveAreConsistent = false;
                        }
                    }
                }
            }
            else
            {
                dtmAndDriveAreConsistent = false;
            }

            return dtmAndDriveAreConsistent;
        }

        /// <summary>
        /// Keeps only digits and dots before parsing; e.g. "V1.10IEXX" becomes "1.10", which gives
        /// Version 1.10. A null, empty or unparsable string becomes 0.0 and sorts first.
        /// </summary>
        private static Version ParseFirmwareVersion(string firmware)
        {
            var digits = new string((firmware ?? string.Empty).Where(c => char.IsDigit(c) || c == '.').ToArray());
            Version version;
            return Version.TryParse(digits, out version) ? version : new Version(0, 0);
        }

        private string ReadDisplayedDeviceFirmwareVersion()
        {
            string displayedDeviceFirmware = string.Empty;
            var objectIds = new object[] { DisplayedFirmwareObjectId };
            object[] result = _deviceBrickInstance?.ProtocolsManager?.ExecuteCommunicationService("ReadObjects", objectIds);
            // Accepts any response of at least two items whose second item is a ReadObjectResult
            // array, and formats its first result with CommonUtilities.FormatVersionToString;
            // otherwise the result is an empty string.
            if (result != null && result.Length >= 2 && result[0] is bool)
            {
                var results = result[1] as ReadObjectResult[];
                if (results != null)
                {
                    displayedDeviceFirmware = CommonUtilities.FormatVersionToString(results[0], 4);
                }
            }

            return displayedDeviceFirmware;
        }

        /// <summary>
        /// Turns a raw version of at least four characters into V&lt;major&gt;.&lt;minor&gt;IEXX,
        /// dropping a leading '0' in each two-character pair; e.g. "0102" becomes "V1.2IEXX" and
        /// "1203" becomes "V12.3IEXX". Characters after the fourth are ignored, and shorter or null
        /// input yields just "V".
        /// </summary>
        private string BuildFirmwareVersion(string deviceFwVersion)
        {
            var firmwareBuilder = new StringBuilder("V");
            if (deviceFwVersion != null && deviceFwVersion.Length > 3)
            {
                if ('0' != deviceFwVersion[0])
                {
                    firmwareBuilder.Append(deviceFwVersion[0]);
                }

                firmwareBuilder.Append(deviceFwVersion[1]).Append(".");
                if ('0' != deviceFwVersion[2])
                {
                    firmwareBuilder.Append(deviceFwVersion[2]);
                }

                firmwareBuilder.Append(deviceFwVersion[3]).Append("IEXX");
            }

            return firmwareBuilder.ToString();
        }
    }
}
