/*
 * Reads the connected drive's firmware version and its displayed firmware version through the
 * "ReadObjects" communication service. It checks that version against the supported list from the
 * firmware reference configuration and writes the results into the topology identification
 * parameters. ReadDeviceFirmware turns the first four ASCII characters read from the drive into a
 * "V…IEXX" string through BuildFirmwareVersion, and both ValidateDeviceFirmware and
 * UpdateFirmwareToTopology compare that string with the supported list. When the drive firmware is
 * not listed, validation asks the user through a dialog, while the topology update falls back to
 * the highest supported version. CheckForwardCompatibility compares drive compatibility values
 * with the highest supported VGP value and can start a factory-settings reset through
 * DisplayDialogboxResult.
 */
using RENLAVO.SysDev.Architecture;
using K2Dtm.Common.TopologyDataModel;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using ATVK2SystemServices.IdentificationParameterHandler;
using ATVK2SystemServices.Properties;
using DriveTransportServices.DriveTransportTypes;
using GUILibraryInterfaces.DialogBox;
using ParametersManager.Valorizations.Attributes;
using CommonDtmShared;

namespace ATVK2SystemServices.ServiceHelper
{
    /// <summary>
    /// Class to handle Firmware Version data.
    /// </summary>
    public class FirmwareVersionDataHandler
    {
        /// <summary>
        /// Drive brick used for protocol reads, the parameters manager and the kernel; the
        /// constructor dereferences its Kernel, so it must not be null.
        /// </summary>
        private readonly IDeviceBrick _deviceBrickInstance;
        /// <summary>
        /// Supplies the functionManager that shows dialogs; when it is null no dialog appears and
        /// the unsupported-firmware path reports false.
        /// </summary>
        private readonly SystemDeviceBrick _systemDeviceInstance;
        /// <summary>
        /// Built once from the drive's kernel and shared by the validation and topology-update
        /// paths, so both read the same configuration.
        /// </summary>
        private readonly ReadFirmwareReferenceConfiguration _readFirmwareReferenceCollectionInfo;

        /// <summary>
        /// Panel identifiers passed to DisplayComplexDialogBoxNoBorder: the first asks whether to
        /// accept an unsupported drive firmware, the second reports a forward-compatibility error.
        /// </summary>
        private const string upwardCompatibilityPanelID = "UpwardCompatibility";
        private const string upwardCompErrorPanelID = "UpwardCompError";
        /// <summary>
        /// Index of the single ReadObjectResult entry whose bytes hold the firmware text.
        /// </summary>
        private const ushort statusIndex = 0;
        private const ushort resultIndex = 1;
        /// <summary>
        /// Object identifier requested from the drive through ReadObjects for its firmware version,
        /// sent as a ushort inside the parameters array.
        /// </summary>
        private const ushort productFirmwareId = 2;
        /// <summary>
        /// ReadDeviceFirmware accepts the reply only when exactly this many results come back.
        /// </summary>
        private const int expectedResultLength = 1;
        /// <summary>
        /// Attribute names handed to IdentificationParamHandler.UpdateParameter for the drive and
        /// display firmware versions.
        /// </summary>
        private readonly string attributeDriveFirmware = "Drive_Firmware Version";
        private readonly string attributeDisplayFirmware = "Drive_Display Firmware Version";

        /// <summary>
        /// Initializes a new instance of the <see cref="FirmwareVersionDataHandler"/> class.
        /// </summary>
        /// <param name="deviceBrick">The device brick.</param>
        /// <param name="systemDeviceBrick">The system device brick.</param>
        public FirmwareVersionDataHandler(IDeviceBrick deviceBrick, SystemDeviceBrick systemDeviceBrick)
        {
            _deviceBrickInstance = deviceBrick;
            _systemDeviceInstance = systemDeviceBrick;
            _readFirmwareReferenceCollectionInfo = new ReadFirmwareReferenceConfiguration(_deviceBrickInstance.Kernel);
        }

        /// <summary>
        /// Validates the device firmware.
        /// </summary>
        internal bool ValidateDeviceFirmware()
        {
            // Starts true, so an exception before the dialog leaves the firmware accepted; an
            // unsupported firmware is accepted only when the user confirms the dialog.
            bool success = true;

            try
            {
                String deviceFirmware = ReadDeviceFirmware();

                List<String> supportedFirmwareVersions = GetSupportedFirmwareVersions(); 

                if (supportedFirmwareVersions.Contains(deviceFirmware))
                {
                    success = true;
                }
                else
                {
                    // The last entry, in the order the configuration supplies it, is shown in the
                    // dialog; an empty list throws here, before success is cleared.
                    var highestFirmwareVersion = supportedFirmwareVersions[supportedFirmwareVersions.Count - 1];
                    success = false;
                    // Without a functionManager or a kernel no dialog can be shown, so the
                    // unsupported firmware stays rejected.
                    if (_systemDeviceInstance?.functionManager != null)
                    {
                        if (_deviceBrickInstance?.Kernel != null)
                        {
                            // We are in case of oponning an old dtm with a new drive. 
                            var result = _systemDeviceInstance.functionManager.DisplayComplexDialogBoxNoBorder(
                                upwardCompatibilityPanelID, new object[]
                                    {Resources.MessageDriveFirmware, deviceFirmware, highestFirmwareVersion});

                            // The OK branch requires more than one element in the dialog result; a
                            // cancel leaves success false.
                            if (result != null && result.Length > 1 && (DialogBoxResult) result[0] == DialogBoxResult.OK)
                            {
                                   // Forcing Check Forward Compatibilty parameter to Yes (1) 
                                  (_deviceBrickInstance.Kernel.ElementsProvider?.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(_deviceBrickInstance.Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel")?.GetElement("MDL#Environment|CFG#DeviceStates|PRM#ForwardCompatibility|ATB#value") as IAttribute)?.ChangeFrom(this, true, true);
                                  // Reached after the attribute write is attempted; a null
                                  // anywhere along the ?. chain skips the write silently but still
                                  // accepts the firmware.
                                  success = true;
                            }
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return success;
        }

        /// <summary>
        /// Updates the firmware to topology.
        /// </summary>
        /// <param name="identificationParamHandler">The identification parameter handler.</param>
        internal bool UpdateFirmwareToTopology(IdentificationParamHandler identificationParamHandler)
        {
            // Becomes true only when both identification parameters have been written without an
            // exception.
            bool success = false;

            try
            {
                String deviceFirmware = ReadDeviceFirmware();

                // Read straight from the configuration, not through GetSupportedFirmwareVersions,
                // so duplicates are kept; a null list leaves the drive's own version in place.
                List <String> supportedFirmwareVersions = _readFirmwareReferenceCollectionInfo?.GetSupportedFirmwareVersions();

                // We are in case of opening a new dtm with an old device
                if (supportedFirmwareVersions != null && !supportedFirmwareVersions.Contains(deviceFirmware))
                {
                    // Sorting compares the numeric parts of each version, so "V9.1IEXX" sorts
                    // before "V10.1IEXX"; the last entry is then used as the drive firmware.
                    supportedFirmwareVersions.Sort(CompareFirmwareVersions);

                    // Example: the drive reports "V1.23IEXX" while the list holds "V2.1IEXX" and
                    // "V10.1IEXX"; after sorting, "V10.1IEXX" is written instead. An empty list
                    // throws here and the method returns false.
                    deviceFirmware = supportedFirmwareVersions[supportedFirmwareVersions.Count - 1];
                }

                //Update Drive Firmware
                identificationParamHandler.UpdateParameter(attributeDriveFirmware, deviceFirmware);

                //Update Display Firmware
                identificationParamHandler.UpdateParameter(attributeDisplayFirmware, ReadDisplayedDeviceFirmwareVersion());

                // The display firmware read has no catch of its own, so a failure there returns
                // false after the drive firmware has already been written.
                success = true;
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return success;
        }

        /// <summary>
        /// Compares two firmware versions by their numeric parts, then by ordinal text.
        /// </summary>
        private static int CompareFirmwareVersions(string a, string b)
        {
            // Each run of digits becomes one part with leading zeros removed, so parts of any size
            // compare as numbers without parsing; "V2.05IEXX" gives "2" and "5", and a part of
            // only zeros becomes empty and sorts below every other part.
            var partsA = Regex.Matches(a ?? string.Empty, @"\d+").Cast<Match>().Select(m => m.Value.TrimStart('0')).ToList();
            var partsB = Regex.Matches(b ?? string.Empty, @"\d+").Cast<Match>().Select(m => m.Value.TrimStart('0')).ToList();
            for (int i = 0; i < Math.Min(partsA.Count, partsB.Count); i++)
            {
                // A longer stripped part is the larger number; equal lengths fall back to ordinal
                // digit order, so "12" beats "9" by length and "19" beats "12" by text.
                int cmp = partsA[i].Length.CompareTo(partsB[i].Length);
                if (cmp == 0)
                    cmp = string.CompareOrdinal(partsA[i], partsB[i]);
                if (cmp != 0)
                    return cmp;
            }
            // When all shared parts match, the version with more parts sorts later; equal counts
            // end in an ordinal comparison of the whole strings, so "V2.05IEXX" and "V2.5IEXX"
            // still get a fixed order.
            int countCmp = partsA.Count.CompareTo(partsB.Count);
            return countCmp != 0 ? countCmp : string.CompareOrdinal(a, b);
        }

        /// <summary>
        /// Gets the supported firmware versions.
        /// </summary>
        internal List<String> GetSupportedFirmwareVersions()
        {
            // Removes duplicate entries; returns null when the configuration object or its list is
            // null, and does not catch errors itself.
            List<string> firmwareVersions = _readFirmwareReferenceCollectionInfo?.GetSupportedFirmwareVersions()?.Distinct().ToList();
            return firmwareVersions;
        }

        /// <summary>
        /// Returns false only when the drive's compatibility values exceed the highest supported
        /// VGP value and the dialog and reset do not resolve it. driveCompatibilityData needs at
        /// least nine entries: index 7 is checked first, then index 8, which is kept as the VFDC
        /// value; a shorter array throws and the catch returns true.
        /// </summary>
        internal bool CheckForwardCompatibility(UInt16[] driveCompatibilityData)
        {
            bool dtmAndDriveAreConsistent = true;
            UInt16 vfdcParamValue;
            try
            {
                var maxValueVgpSupported = 0;
                var vgpAttribute = _deviceBrickInstance?.ParametersManager?.GetAttribute("MDL#Topology|CFG#System_Temp|CFG#Drive_Temp|PRM#Drive_Identification|ATB#Drive_VGP|PPT#SupportedValues");
                if (vgpAttribute != null)
                {
                    // Keeps the largest integer among the supported values; entries that do not
                    // parse count as 0, and a missing attribute leaves the maximum at 0.
                    foreach (var value in vgpAttribute.AsObject() as List<string>)
                    {
                        int intValue;
                        int.TryParse(value, out intValue);
                        if (intValue > maxValueVgpSupported)
                            maxValueVgpSupported = intValue;
                    }
                }
                // Check the forward compatibility
                if (maxValueVgpSupported < driveCompatibilityData[7])
                {
                    vfdcParamValue = driveCompatibilityData[8];

                    // Example: supported values "1" and "3" give a maximum of 3; drive values 4 at
                    // index 7 and 5 at index 8 open the error dialog, while 4 and 3 return true
                    // with no dialog.
                    if (maxValueVgpSupported < vfdcParamValue)
                    {
                        // A null system device gives a null result, which DisplayDialogboxResult
                        // treats as a refusal.
                        var result = _systemDeviceInstance?.functionManager.DisplayComplexDialogBoxNoBorder(upwardCompErrorPanelID, new object[]
                             {
                                     Resources.MessageDriveFirmware, 
                                     Resources.CompatibilityErrorMessage,
                                     Resources.ForwardCompatibility_Warning
                             });

                        dtmAndDriveAreConsistent = DisplayDialogboxResult(result, dtmAndDriveAreConsistent, vfdcParamValue, maxValueVgpSupported);
                    }
                }
            }
            catch (Exception)
            {
                //Do Nothing
            }

            return dtmAndDriveAreConsistent;
        }

        /// <summary>
        /// Reads the firmware version of the connected drive
        /// </summary>
        internal String ReadDeviceFirmware()
        {
            String deviceFwVersion = string.Empty;

            try
            {
                object[] parameters = { productFirmwareId };

                object[] result = _deviceBrickInstance?.ProtocolsManager?.ExecuteCommunicationService("ReadObjects", parameters);

                // The reply must be a Boolean status followed by a ReadObjectResult array; any
                // other shape leaves the result empty.
                if (result != null && result.Length >= 2 && result[0] is Boolean)
                {
                    var productFirmware = result[1] as ReadObjectResult[];

                    if (productFirmware != null)
                    {
                        ReadObjectResult[] res = productFirmware;

                        // Exactly one result with a non-empty byte value is required; anything
                        // else returns an empty string rather than a bare "V".
                        if (res.Length == expectedResultLength &&
                            res[statusIndex].value != null &&
                            res[statusIndex].value.Length > 0)
                        {
                            // Each byte is read as one ASCII character; BuildFirmwareVersion then
                            // uses only the first four.
                            String firmwareVersion = Encoding.ASCII.GetString(res[statusIndex].value);

                            deviceFwVersion = BuildFirmwareVersion(firmwareVersion);
                        }
                    }
                }
            }
            catch (Exception)
            {
                //Do Nothing
            }
            return deviceFwVersion;
        }

        /// <summary>
        /// Turns the answer to the compatibility error dialog into the final flag: OK resets the
        /// drive to factory settings and re-reads its VFDC value, which must then no longer exceed
        /// the supported maximum; any other answer, or a null result, gives false. The incoming
        /// flag comes back unchanged when the reset succeeds and the new value fits, or when there
        /// is no device brick.
        /// </summary>
        private bool DisplayDialogboxResult(object[] result, bool dtmAndDriveAreConsistent, ushort vfdcParamValue, int maxValueVgpSupported)
        {
            if (result != null && (DialogBoxResult)result[0] == DialogBoxResult.OK)
            {
                if (_deviceBrickInstance != null)
                {
                    DeviceFactorySettingHandler factorySettingHandler = new DeviceFactorySettingHandler(_deviceBrickInstance);

                    // A failed reset gives false and raises a warning through the kernel's
                    // services manager.
                    if (!factorySettingHandler.ExecuteFactorySettingsInDevice())
                    {
                        dtmAndDriveAreConsistent = false;
                        _deviceBrickInstance?.Kernel.ServicesManager.NotifyError(ArchitectureLayer.Services.ErrorLevel.Warning, Resources.ErrorResetToFactorySettings);
                    }
                    else
                    {
                        CompatibilityDataHandler compatibilityDataHandler = new CompatibilityDataHandler(_deviceBrickInstance, _systemDeviceInstance);
                        // Re-read from the device after the reset; the comparison below uses this
                        // new value, and the overwrite does not reach the caller.
                        vfdcParamValue = compatibilityDataHandler.ReadVfdcParameterValueFromDevice();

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
        /// Reads Displayed device firmware version
        /// </summary>
        private String ReadDisplayedDeviceFirmwareVersion()
        {
            // Returns empty text unless the reply holds a Boolean status and a ReadObjectResult
            // array; the first entry is formatted by CommonUtilities.FormatVersionToString with 4
            // as its second argument. There is no try block, so read or formatting errors reach
            // the caller.
            String firmware = string.Empty;

            object[] parameters = { (ushort)130 };

            object[] result = _deviceBrickInstance?.ProtocolsManager?.ExecuteCommunicationService("ReadObjects", parameters);

            if (result != null && result.Length >= 2 && result[0] is bool)
            {
                var dataRead = result[1] as ReadObjectResult[];
                if (dataRead != null)
                    firmware = CommonUtilities.FormatVersionToString(dataRead[0], 4);
            }
            return firmware;
        }

        /// <summary>
        /// Builds "V", two digits, ".", two digits and "IEXX" from the first four characters,
        /// dropping a '0' at the start of each pair: "0123" becomes "V1.23IEXX" and "1203" becomes
        /// "V12.3IEXX". Null or input of three characters or fewer returns just "V".
        /// </summary>
        private String BuildFirmwareVersion(String deviceFwVersion)
        {
            StringBuilder firmwareVersion = new StringBuilder("V");

            if (deviceFwVersion != null && deviceFwVersion.Length > 3)
            {
                if ('0' != deviceFwVersion[0])
                {
                    firmwareVersion.Append(deviceFwVersion[0]);
                }
                firmwareVersion.Append(deviceFwVersion[1])
                    .Append(".");
                if ('0' != deviceFwVersion[2])
                {
                    firmwareVersion.Append(deviceFwVersion[2]);
                }
                firmwareVersion.Append(deviceFwVersion[3])
                    .Append("IEXX");
            }

            return firmwareVersion.ToString();
        }
    }
}
