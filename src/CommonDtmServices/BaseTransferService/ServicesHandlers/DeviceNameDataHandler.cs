/*
 * Keeps the environment DeviceName attribute in step with the two SNMP SystemName parameters of
 * the device parameter model. It can also produce a name from the RAM configuration or read one
 * from the drive. Construction finds the attribute, subscribes to its ValueChanged event and
 * copies its current value to both SystemName parameters at once. Each later value change is
 * copied through the same path. Model lookups go through the kernel's elements provider, using the
 * domain id followed by a fixed parameter-model path.
 */
using System;
using System.Collections.Generic;
using System.Text;
using RENLAVO.SysDev.Architecture;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;

namespace CommonDtmServices.BaseTransferService.ServicesHandlers
{
    public class DeviceNameDataHandler
    {
        private readonly SystemDeviceBrick _systemDeviceBrickInstance;
        private ParametersManagerBrick _pmBrick;
        private IAttribute _deviceName;
        private const string DeviceNameAtbPath = "MDL#Environment|CFG#ProjectInformation|ATB#DeviceName";
        private const string ParameterModelPath = "#DEV#Drive#DeviceModule.CD.ParameterModel";
        public DeviceNameDataHandler(SystemDeviceBrick systemDeviceBrick)
        {
            _systemDeviceBrickInstance = systemDeviceBrick;
            Initialize();
        }

        /// <summary>
        /// Resolved on first use and cached; a null result is looked up again on the next access.
        /// </summary>
        private ParametersManagerBrick ParametersManagerBrick
        {
            get
            {
                if (_pmBrick == null)
                {
                    _pmBrick = this._systemDeviceBrickInstance?.Kernel?.ElementsProvider?.GetElement($"{this._systemDeviceBrickInstance?.Kernel?.DomainId}{ParameterModelPath}")
                        as ParametersManagerBrick;
                }
                return _pmBrick;
            }
        }
        /// <summary>
        /// Any exception while reading or decoding yields an empty string.
        /// </summary>
        public string GetDeviceNameFromDevice()
        {
            try
            {
                var devNameResult = ReadDeviceNameFromDrive();
                return System.Text.Encoding.ASCII.GetString(devNameResult.value);
            }
            catch (Exception ex)
            {

            }
            return string.Empty;
        }

        /// <summary>
        /// Joins the bytes of parameters PAN0 to PAN7, each reversed first, and trims NUL padding.
        /// For example, a PAN0 value of 42 41 becomes 41 42, which reads as "AB".
        /// </summary>
        public string GetDeviceNameFromModel()
        {
            var deviceName = string.Empty;
            var numberOfParams = 8;
            try
            {
                var ramConfiguration = GetRamConfiguration();
                if (ramConfiguration != null)
                {
                    var chars = new List<byte>();
                    for (var index = 0; index < numberOfParams; index++)
                    {
                        string panString = "PAN" + index;
                        // A missing PAN parameter throws here, and the method then returns an
                        // empty string.
                        var fieldValue = (ramConfiguration.GetParameter(panString).GetAttribute("Value") as IAttribute).AsBytes();
                        Array.Reverse(fieldValue);
                        chars.AddRange(fieldValue);
                    }

                    deviceName = Encoding.ASCII.GetString(chars.ToArray()).Trim(new char[] { (char)0 });
                }
            }
            catch (Exception ex)
            {

            }
            return deviceName;

        }

        public bool UpdateDeviceNameToEnvModel(string deviceName)
        {
            bool isDevNameModified = false;

            try
            {
                // False when the DeviceName attribute was not found or the change was not applied.
                isDevNameModified = _deviceName?.ChangeFrom(this, deviceName, true) ?? false;
            }
            catch (Exception ex)
            {

            }
            return isDevNameModified;
        }

        private IConfiguration GetRamConfiguration()
        {
            IConfiguration ramConfig = null;
            // Yields null when the parameter model does not exist under this domain.
            var parameterModelPath = $"{_systemDeviceBrickInstance?.Kernel?.DomainId}{ParameterModelPath}";
            var devParameterModelExists = _systemDeviceBrickInstance?.Kernel?.ElementsProvider?.ContainsElement(parameterModelPath);
            if (devParameterModelExists == true)
            {
                ramConfig = this._systemDeviceBrickInstance.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(parameterModelPath)
                    ?.GetModel("DeviceParameters").GetConfiguration("RAM");
            }
            return ramConfig;
        }

        /// <summary>
        /// The advanced (local) parameter is set first, but only the result for the plain SNMP
        /// parameter is returned.
        /// </summary>
        private bool UpdateSystemName(string deviceName)
        {
            var systemNameLocal = ParametersManagerBrick?.GetElement("MDL#DeviceParameters|CFG#SNMPAdvanced|PRM#SystemName|ATB#Value") as IAttribute;
            var systemNameServer = ParametersManagerBrick?.GetElement("MDL#DeviceParameters|CFG#SNMP|PRM#SystemName|ATB#Value") as IAttribute;
            systemNameLocal?.ChangeFrom(this, deviceName, true);
            return systemNameServer?.ChangeFrom(this, deviceName, true) ?? false;
        }

        private void _deviceName_ValueChanged(object sender, IAttribute attribute)
        {
            UpdateSystemName(attribute?.AsString());
        }

        private void Initialize()
        {
            // When the attribute is missing there is no subscription and no initial copy.
            _deviceName = (this._systemDeviceBrickInstance?.extraDataParametersManager?.GetElement(DeviceNameAtbPath)) as IAttribute;

            if (_deviceName != null)
            {
                _deviceName.ValueChanged += _deviceName_ValueChanged;
                UpdateSystemName(_deviceName.AsString());
            }
        }

        private ReadObjectResult ReadDeviceNameFromDrive()
        {
            var readDevNameResult = default(ReadObjectResult);
            // Requests one object; the reply must hold a bool first and a result array second, and
            // only its first element is used.
            object[] args = { (ushort)ReadObjects.DeviceName };

            object[] results = this._systemDeviceBrickInstance?.protocolsManager?.ExecuteCommunicationService("ReadObjects", args);
            if (results != null && results.Length >= 2 && results[0] is bool)
            {
                var objectResult = results[1] as ReadObjectResult[];
                if (objectResult != null)
                {
                    var readObjectsResults = objectResult;
                    if (readObjectsResults != null && readObjectsResults.Length >= 1)
                    {
                        readDevNameResult = readObjectsResults[0];
                    }
                }
            }

            return readDevNameResult;
        }
    }
}
