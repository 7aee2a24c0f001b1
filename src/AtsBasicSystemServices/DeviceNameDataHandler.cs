/*
 * Keeps the device name consistent between the drive, the project parameter model and the
 * environment model. The name is read from the drive as object 0x0006 and stored twice: as eight
 * 16-bit words PAN0 to PAN7 in the RAM configuration, and as the DeviceName environment attribute.
 * Initialize subscribes to that attribute so each change is copied to the SNMP SystemName
 * parameter, and it pushes the current value once at construction. GetDeviceNameFromModel rebuilds
 * the text from the PAN words by undoing the byte order used when they were written.
 */
using System;
using System.Collections.Generic;
using System.Text;
using System.Globalization;
using RENLAVO.SysDev.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using ParametersManager.Valorizations.Parameters;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using DriveTransportServices.DriveTransportTypes;

namespace AtsBasicSystemServices
{
    public class DeviceNameDataHandler
    {
        #region
        private readonly SystemDeviceBrick _systemDeviceBrickInstance;
        IProtocolsManagerPort _protocolsManager;
        ParametersManagerBrick _pmBrick;
        IAttribute _deviceName;
        IAttribute _currentOperationAttribute;
        private const string DeviceNameAtbPath = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";
        private const string ParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        #endregion

        #region ParametersManagerBrick
        /// <summary>
        /// Resolved lazily and cached; a null lookup is retried on the next access.
        /// </summary>
        private ParametersManagerBrick ParametersManagerBrick
        {
            get
            {
                if (_pmBrick == null)
                {
                    _pmBrick = _systemDeviceBrickInstance?.Kernel?.ElementsProvider?.GetElement(_systemDeviceBrickInstance?.Kernel?.DomainId + ParameterModelPath) as ParametersManagerBrick;
                }
                return _pmBrick;
            }
        }
        #endregion


        #region constructor
        public DeviceNameDataHandler(SystemDeviceBrick systemDeviceBrick)
        {
            _systemDeviceBrickInstance = systemDeviceBrick;
            _protocolsManager = _systemDeviceBrickInstance?.ProtocolsManager;
            Initialize();
        }
        #endregion

        public string GetDeviceNameFromDevice()
        {
            string deviceName = string.Empty;
            try
            {
                ReadObjectResult deviceNameResult = ReadDeviceNameFromDrive();
                // If the read or the decoding throws, the empty string is returned.
                deviceName = Encoding.ASCII.GetString(deviceNameResult.value);
            }
            catch (Exception) { }
            return deviceName;
        }

        public string GetDeviceNameFromModel()
        {
            string deviceName = string.Empty;
            try
            {
                IConfiguration ramConfig = GetRamConfiguration();
                if (ramConfig != null)
                {
                    List<byte> deviceNameData = new List<byte>();
                    // Eight PAN words give 16 bytes, and each word's bytes are reversed back into
                    // text order before trailing NUL padding is trimmed. Example: PAN0 holding
                    // 0x4142 reads back as "AB" when AsBytes returns the word little-endian.
                    for (int i = 0; i < 8; i++)
                    {
                        string paramPath = "PAN" + i.ToString();
                        // A missing PAN parameter or Value attribute throws, and the catch returns
                        // the empty string rather than a partial name.
                        Byte[] nameBytes = ramConfig.GetParameter(paramPath).GetAttribute("Value").AsBytes();
                        Array.Reverse(nameBytes);
                        deviceNameData.AddRange(nameBytes);
                    }

                    deviceName = Encoding.ASCII.GetString(deviceNameData.ToArray()).Trim('\0');
                }
            }
            catch (Exception) { }
            return deviceName;
        }

        /// <summary>
        /// method to update device name to model
        /// </summary>
        /// <returns></returns>
        public bool UpdateDeviceNameToModel()
        {
            bool result = true;
            try
            {
                // The update is skipped while the current DTM operation is "Download". In that
                // case, and when the read yields no value, the method still returns true.
                if (!string.Equals(_currentOperationAttribute?.AsString(),"Download"))
                {
                    ReadObjectResult deviceNameResult = ReadDeviceNameFromDrive();
                    if (deviceNameResult.value != null)
                    {
                        bool updatedPanParameterResult = UpdateDeviceToPanParameters(deviceNameResult);
                        string deviceName = Encoding.ASCII.GetString(deviceNameResult.value);

                        // The environment update is evaluated first, so it always runs. The
                        // parameter-changed event fires if it or any PAN write succeeded, and
                        // false is returned only when both made no change.
                        if (UpdateDeviceNameToEnvModel(deviceName) || updatedPanParameterResult)
                        {
                            _systemDeviceBrickInstance?.Kernel?.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
                        }
                        else
                        {
                            result = false;
                        }
                    }
                }
            }
            catch (Exception) { }
            return result;
        }

        /// <summary>
        /// method to update device name to environment model
        /// </summary>
        /// <param name="deviceName"></param>
        /// <returns></returns>
        public bool UpdateDeviceNameToEnvModel(string deviceName)
        {
            bool result = false;
            try
            {
                // Returns false when the attribute was not resolved. If this change raises
                // ValueChanged, the handler attached in Initialize forwards the name to
                // SystemName.
                result = _deviceName?.ChangeFrom(this, deviceName, true) ?? false;
            }
            catch (Exception) { }
            return result;
        }

        private bool UpdateDeviceToPanParameters(ReadObjectResult deviceNameResult)
        {
            bool result = false;
            // PAN words are written only once the system device's topology is initialized;
            // otherwise the method returns false.
            if (_systemDeviceBrickInstance.IsTopologyInitialized)
            {
                UInt16[] panVector = new UInt16[8];
                Byte[] actualNameArray = new Byte[16];
                // The name is copied into a zeroed 16-byte buffer, so shorter names are padded
                // with zero bytes. A length above 16 throws, and UpdateDeviceNameToModel catches
                // it.
                Array.Copy(deviceNameResult.value, actualNameArray, deviceNameResult.length);
                int index = 0;
                for (int i = 0; i < 8; i++)
                {
                    Byte[] rev_bytes = new byte[2];
                    // The first byte goes high: "AB" (0x41, 0x42) becomes rev_bytes {0x42, 0x41},
                    // which BitConverter on a little-endian machine reads as 0x4142.
                    for (int j = 1; j >= 0; j--)
                    {
                        rev_bytes[j] = actualNameArray[index];
                        index++;
                    }
                    UInt16 tmpPan = BitConverter.ToUInt16(rev_bytes, 0);
                    panVector[i] = tmpPan;
                    bool updatedPanIdResult = UpdatePanIdToModel("PAN" + i.ToString(CultureInfo.InvariantCulture), tmpPan);
                    // The non-short-circuit | keeps all eight writes running while recording
                    // whether any of them succeeded.
                    result = result | updatedPanIdResult;
                }
            }
            return result;
        }

        private ReadObjectResult ReadDeviceNameFromDrive()
        {
            ReadObjectResult readObjectResult = new ReadObjectResult();
            try
            {
                object[] setData = new object[] { (UInt16)0x0006 }; /* DEVICE_NAME_IDM(0x0006) */
                object[] data = _protocolsManager?.ExecuteCommunicationService("ReadObjects", setData);
                // Only the reply's shape is checked: exactly two elements, a bool then a result
                // array, and the bool's value is not tested. Any other reply returns the
                // default-constructed result.
                if (data != null && data.Length == 2 && (data[0] is bool bl) && (data[1] is ReadObjectResult[] readObjectResults))
                {
                    ReadObjectResult[] results = (ReadObjectResult[])data[1];
                    if (results != null && results.Length == 1)
                    {
                        readObjectResult = results[0];
                    }
                }
            }
            catch (Exception) { }
            return readObjectResult;
        }

        private bool UpdateSystemName(string deviceName)
        {
            string atbPath = "MDL#DeviceParameters|CFG#SNMPAdvanced|PRM#SystemName|ATB#Value";
            // A missing brick or attribute gives false.
            return (ParametersManagerBrick?.GetElement(atbPath) as IAttribute)?.ChangeFrom(this, deviceName, true) ?? false;
        }

        /// <summary>
        /// method to update Pan Id to DTM
        /// </summary>
        /// <param name="paramId"></param>
        /// <param name="paramValue"></param>
        /// <returns></returns>
        private bool UpdatePanIdToModel(string paramId, UInt16 paramValue)
        {
            IConfiguration ramConfig = GetRamConfiguration();
            bool result = false;
            IParameter parameter = ramConfig?.GetParameter(paramId);
            // Only an existing Value attribute is written, and the result is whatever ChangeFrom
            // returns.
            if (parameter?.GetAttribute("Value") != null)
            {
                result = parameter.GetAttribute("Value").ChangeFrom(this, paramValue, true);
            }
            return result;
        }

        private IConfiguration GetRamConfiguration()
        {
            IConfiguration ramConfiguration = null;
            string pmBrickPath = _systemDeviceBrickInstance.Kernel.DomainId + ParameterModelPath;
            // ContainsElement guards the lookup, so a missing parameter model brick yields a null
            // configuration.
            if (_systemDeviceBrickInstance.Kernel.ElementsProvider.ContainsElement(pmBrickPath))
            {
                ParametersManagerBrick pmBrick = _systemDeviceBrickInstance.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(pmBrickPath);
                ramConfiguration = pmBrick?.GetModel("DeviceParameters").GetConfiguration("RAM");
            }
            return ramConfiguration;
        }

        private void _deviceName_ValueChanged(object sender, IAttribute attribute)
        {
            UpdateSystemName(attribute?.AsString());
        }

        private void Initialize()
        {
            // Both attributes live in the system device's extra-data model, and either stays null
            // if that model or path is absent.
            _deviceName = _systemDeviceBrickInstance?.extraDataParametersManager?.GetElement(DeviceNameAtbPath) as IAttribute;
            _currentOperationAttribute = _systemDeviceBrickInstance?.extraDataParametersManager?.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#CurrentDtmOperation") as IAttribute;
            if (_deviceName != null)
            {
                // The handler is attached first, and the current name is then copied to SystemName
                // at once so both match from construction.
                _deviceName.ValueChanged += _deviceName_ValueChanged;
                UpdateSystemName(_deviceName.AsString());
            }
        }
    }
}
