/*
 * Keeps the device name in step across the drive, eight 16-bit PAN parameters in the RAM
 * configuration, and the environment-model device-name attribute, and copies it into two SNMP
 * SystemName parameters. Construction resolves the protocols manager and the current-operation and
 * device-name attributes, pushes the current name to SNMP and subscribes to name changes so later
 * edits follow. UpdateDeviceNameToModel reads the name object from the drive, writes its 16 bytes
 * as PAN0 to PAN7 and its ASCII text to the attribute, and raises OnParameterChanged when either
 * changed. Called with no name, UpdateDeviceNameToEnvModel rebuilds the name from the PAN words.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace BriraTix.ServiceHelper
{
    public class DeviceNameDataHandler
    {
        #region Private members
        private readonly RENLAVO.SysDev.Architecture.SystemDeviceBrick _systemDeviceBrickInstance;
        private ParametersManager.Valorizations.Attributes.IAttribute _deviceName;
        private ParametersManager.Valorizations.Attributes.IAttribute _currentOperationAttribute;
        private const string string_Empty = "";
        private const string DeviceNameAtbPath = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";
        private const string ParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";

        private readonly RENLAVO.ProtMgr.Architecture.IProtocolsManagerPort _protocolsManager;

        private ParametersManager.Architecture.ParametersManagerBrick _pmBrick;
        /// <summary>
        /// Resolved lazily and cached; if the lookup yields null or another type, the field stays
        /// null and the lookup runs again on the next access.
        /// </summary>
        private ParametersManager.Architecture.ParametersManagerBrick ParametersManagerBrick
        {
            get
            {
                if (_pmBrick == null)
                {
                    _pmBrick = _systemDeviceBrickInstance?.Kernel?.ElementsProvider?.GetElement(_systemDeviceBrickInstance?.Kernel?.DomainId + ParameterModelPath) as ParametersManager.Architecture.ParametersManagerBrick;
                }
                return _pmBrick;
            }
        }
        #endregion

        #region Public members

        /// <summary>
        /// Updates device name to model
        /// </summary>
        /// <returns></returns>
        public bool UpdateDeviceNameToModel()
        {
            // Starts true, so the method also reports true when a download is in progress, when
            // the drive returns no bytes, or when an exception is swallowed; it is false only when
            // both updates report no change.
            var isModified = true;
            try
            {
                // A missing operation attribute gives null, which is not equal to "Download", so
                // the drive is still read.
                if (!String.Equals(_currentOperationAttribute?.AsString(), "Download"))
                {
                    var deviceNameResult = ReadDeviceNameFromDrive();

                    // An empty or null value, as left by a failed read, skips both updates.
                    if (deviceNameResult.value != null && deviceNameResult.value.Length > 0)
                    {
                        // The PAN update runs before the condition, so both updates always happen;
                        // placing it inside the || after the attribute update would skip it
                        // whenever that update returned true.
                        var PANId = UpdateDeviceToPanParameters(deviceNameResult);
                        // Get the name string.
                        var deviceName = Encoding.ASCII.GetString(deviceNameResult.value);
                        // The text is decoded from all returned bytes without trimming, so zero
                        // padding from the drive remains in the string compared with the
                        // attribute.
                        if (UpdateDeviceNameToEnvModel(deviceName) || PANId)
                        {
                            _systemDeviceBrickInstance?.Kernel?.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
                        }
                        else
                        {
                            isModified = false;
                        }
                    }
                }
            }
            catch
            {
            }
            return isModified;
        }
        /// <summary>
        /// With a null brick, every lookup here yields null, so the later public calls do nothing
        /// or return their default results.
        /// </summary>
        public DeviceNameDataHandler(RENLAVO.SysDev.Architecture.SystemDeviceBrick systemDeviceBrick)
        {
            _systemDeviceBrickInstance = systemDeviceBrick;
            _protocolsManager = _systemDeviceBrickInstance?.ProtocolsManager;
            Initialize();
        }
        /// <summary>
        /// Update device parameters(PANId's) to Panel
        /// </summary>
        /// <param name="deviceNameResult">Device name</param>
        /// <returns></returns>
        private bool UpdateDeviceToPanParameters(DriveTransportServices.DriveTransportTypes.ReadObjectResult deviceNameResult)
        {
            var isModified = false;
            // Before the topology is initialized, no PAN parameter is written and the result is
            // false.
            if (_systemDeviceBrickInstance.IsTopologyInitialized)
            {
                ushort[] nameArray = new ushort[8];
                byte[] localCopyReadName = new byte[16];
                // Bytes beyond the reported length stay zero. A length over 16 makes Array.Copy
                // throw; the caller's catch absorbs it and leaves its result true.
                Array.Copy(deviceNameResult.value, localCopyReadName, deviceNameResult.length);

                int StringDataIndex = 0;

                for (int wIndex = 0; wIndex < 8; wIndex++)
                {
                    byte[] tempData = new byte[2];
                    // The first byte of each pair goes to index 1, so on a little-endian machine
                    // it becomes the high byte: bytes 0x41, 0x42 give the word 0x4142.
                    for (int bIndex = 1; bIndex >= 0; bIndex--)
                    {
                        tempData[bIndex] = localCopyReadName[StringDataIndex];
                        StringDataIndex++;
                    }

                    ushort tempUshortData = BitConverter.ToUInt16(tempData, 0);
                    nameArray[wIndex] = tempUshortData;
                    // Parameter ids run from PAN0 to PAN7, formatted with the invariant culture.
                    bool isPANModified = UpdatePanIdToModel("PAN" + wIndex.ToString(System.Globalization.CultureInfo.InvariantCulture), tempUshortData);
                    // The non-short-circuit |= lets all eight words be written, and one changed
                    // word is enough to make the result true.
                    isModified |= isPANModified;
                }
            }
            return isModified;
        }
        /// <summary>
        /// Update parameter values to RAM model
        /// </summary>
        /// <param name="paramId"></param>
        /// <param name="paramValue"></param>
        /// <returns></returns>
        private bool UpdatePanIdToModel(string paramId, ushort paramValue)
        {
            // A missing RAM configuration or parameter leaves the result false and writes nothing.
            var ramConfigurtion = GetRamConfiguration();
            var isModified = false;
            var parameter = ramConfigurtion?.GetParameter(paramId);
            if (parameter?.GetAttribute(ServicesConstants.ValueAttribute) != null)
            {
                // The result is whatever ChangeFrom reports as a change.
                isModified = ((ParametersManager.Valorizations.Attributes.IAttribute)parameter.GetAttribute(ServicesConstants.ValueAttribute)).ChangeFrom(this, paramValue);
            }
            return isModified;
        }
        /// <summary>
        /// Get RAM Configuration from the model
        /// </summary>
        /// <returns></returns>
        private ParametersManager.Valorizations.Configurations.IConfiguration GetRamConfiguration()
        {
            var domainId = _systemDeviceBrickInstance.Kernel.DomainId;
            var ramConfigurationPath = domainId + ParameterModelPath;
            // Returns null when the parameter model is absent; otherwise the RAM configuration of
            // the DeviceParameters model.
            if (!_systemDeviceBrickInstance.Kernel.ElementsProvider.ContainsElement(ramConfigurationPath))
            {
                return null;
            }
            var paramManagerBrick = _systemDeviceBrickInstance.Kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(ramConfigurationPath);
            return paramManagerBrick?.GetModel(ServicesConstants.DeviceParameters)
                                   .GetConfiguration(ServicesConstants.RamConfiguration);
        }

        /// <summary>
        /// Update Device Name to environment model
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public bool UpdateDeviceNameToEnvModel(string deviceName = string_Empty)
        {
            try
            {
                // An explicitly passed empty string is handled the same as the default and
                // triggers a rebuild from the model.
                if (deviceName == string_Empty)
                {
                    //If device name is not provided, read it from the Model.
                    deviceName = GetDeviceNameFromModel();
                }

                // Nothing is written and false is returned when the attribute is missing or
                // already holds the same text.
                if (_deviceName != null && !string.Equals(_deviceName.AsString(), deviceName))
                {
                    return _deviceName.ChangeFrom(this, deviceName);
                }
            }
            catch
            {
            }
            return false;
        }

        /// <summary>
        /// Gets the Device Name from the model.
        /// </summary>
        /// <returns></returns>
        private string GetDeviceNameFromModel()
        {
            try
            {
                var deviceName = new List<byte>();
                var ramConfigurtion = GetRamConfiguration();
                if (ramConfigurtion == null)
                {
                    return string.Empty;
                }
                // Each PAN value's bytes are reversed before appending, mirroring the byte swap in
                // UpdateDeviceToPanParameters, so the bytes come back in drive order.
                for (int i = 0; i < 8; i++)
                {
                    var parameterId = "PAN" + i.ToString();
                    var parameter2 = ramConfigurtion.GetParameter(parameterId);
                    // A missing PAN parameter throws here; the catch then returns an empty string,
                    // which the caller writes to the attribute if it differs.
                    var panArray = ((ParametersManager.Valorizations.Attributes.IAttribute)parameter2.GetAttribute(ServicesConstants.ValueAttribute)).AsBytes();
                    Array.Reverse(panArray);
                    deviceName.AddRange(panArray);
                }
                var nameString = Encoding.ASCII.GetString(deviceName.ToArray());
                // Trim removes the zero padding at both ends of the 16 bytes.
                return nameString.Trim('\0');
            }
            catch
            {
            }
            return string.Empty;
        }

        /// <summary>
        /// Send robj request to drive
        /// </summary>
        /// <returns></returns>
        private DriveTransportServices.DriveTransportTypes.ReadObjectResult ReadDeviceNameFromDrive()
        {
            DriveTransportServices.DriveTransportTypes.ReadObjectResult deviceNameResult = new DriveTransportServices.DriveTransportTypes.ReadObjectResult();
            try
            {
                //id 6 - Device name from DM
                object[] arguments1 = { (ushort)6 };
                object[] outArguments = _protocolsManager?.ExecuteCommunicationService(ServicesConstants.ReadObjectsActionID, arguments1);

                // The reply must be exactly a bool followed by a ReadObjectResult array; the
                // bool's value itself is not checked.
                if (outArguments != null && outArguments.Length == 2 && outArguments[0] is bool && outArguments[1] is DriveTransportServices.DriveTransportTypes.ReadObjectResult[])
                {
                    var resultArray = outArguments[1] as DriveTransportServices.DriveTransportTypes.ReadObjectResult[];

                    // Only a single result is accepted; any other count returns the
                    // default-constructed result.
                    if (resultArray != null && resultArray.Length == 1)
                    {
                        deviceNameResult = resultArray[0];
                    }
                }
            }
            catch
            {
            }
            return deviceNameResult;
        }
        /// <summary>
        /// Initializes the current operation and device name attributes.
        /// </summary>
        private void Initialize()
        {
            // Both attributes are looked up by path in the extra-data parameter manager; an
            // element of another type becomes null.
            _currentOperationAttribute = _systemDeviceBrickInstance?.extraDataParametersManager?.GetElement(ServicesConstants.CurrentDtmOperation) as ParametersManager.Valorizations.Attributes.IAttribute;
            _deviceName = _systemDeviceBrickInstance?.extraDataParametersManager?.GetElement(DeviceNameAtbPath) as ParametersManager.Valorizations.Attributes.IAttribute;
            if (_deviceName != null)
            {
                // The subscription keeps the SNMP SystemName parameters in step with every later
                // change to the device-name attribute.
                _deviceName.ValueChanged += _deviceName_ValueChanged;
                // Copies the current name into the SNMP parameters once, since the handler only
                // fires on later changes.
                UpdateSystemName(_deviceName.AsString());
            }
        }
		 /// <summary>
        /// Updates the system name.
        /// </summary>
        /// <param name="sender">The sender.</param>
        /// <param name="attribute">The attribute.</param>
        private void _deviceName_ValueChanged(object sender, ParametersManager.Valorizations.Attributes.IAttribute attribute)
        {
            UpdateSystemName(attribute?.AsString());
        }

        private bool UpdateSystemName(string deviceName)
        {
            // The pattern match gives false when the first attribute is missing, and only then is
            // ChangeFrom skipped.
            var isModified = ParametersManagerBrick?.GetElement("MDL#DeviceParameters|CFG#SNMPAdvanced|PRM#SystemName|ATB#Value") is ParametersManager.Valorizations.Attributes.IAttribute valorizationModel && valorizationModel.ChangeFrom(this, deviceName);
            // A compound &= evaluates its right side even when isModified is already false, so the
            // second parameter is always attempted; the result is true only when both parameters
            // changed.
            isModified &= ParametersManagerBrick?.GetElement("MDL#DeviceParameters|CFG#SNMPOption|PRM#SystemName|ATB#Value") is ParametersManager.Valorizations.Attributes.IAttribute valorizationConfig && valorizationConfig.ChangeFrom(this, deviceName);
            return isModified;
        }
        #endregion
    }
}
