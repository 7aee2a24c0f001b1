using System.Collections.Generic;
using CommonDtmShared.FactorySettings;
using DriveTransportServices.DriveTransportTypes;
using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmShared
{
    /// <summary>
    /// Reads the device states that the DTM keeps offline in its Environment model, such as
    /// "CusConf1Value", set while a customer configuration is stored in the device, and the
    /// factory settings mode the project or the drive holds; reads and writes a drive's
    /// parameters by address (ReadParamsNonCons, WriteParamsNonCons).
    /// </summary>
    public class DriveFunctionsUtility
    {
        private const string DeviceStatePath = "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#{0}|ATB#value";
        private const string ApplicativeStatesPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#";
        private const string CgtyValuePath = "MDL#DeviceParameters|CFG#RAM|PRM#CGTY|ATB#Value";
        private const ushort CgtyAddress = 8003;
        private const string EthernetFilesConfiguration = "EtherNetFileRelatedParameters";

        /// <summary>True when the device state is set; false for an unknown state or device.</summary>
        public bool ReadDeviceStateParamOffline(IDeviceBrick deviceBrick, string deviceStateName)
        {
            IAttribute attribute = deviceBrick?.ExtraDataParametersManager?.GetAttribute(string.Format(DeviceStatePath, deviceStateName));
            return attribute != null && attribute.AsBoolean();
        }

        /// <summary>Sets a device state in the Environment model, as when a customer configuration is stored in the device offline.</summary>
        public bool UpdateDeviceStateParamOffline(IDeviceBrick deviceBrick, string deviceStateName)
        {
            IAttribute attribute = deviceBrick?.ExtraDataParametersManager?.GetAttribute(string.Format(DeviceStatePath, deviceStateName));
            return attribute != null && attribute.ChangeFrom(this, true, true);
        }

        /// <summary>
        /// Writes the configuration mode (ConfMode: "1" one configuration, "2" multi-configuration,
        /// "3" multi-motor) and the active configuration (ActiveConf) that the Environment model
        /// holds for the drive; false when the model has no such states.
        /// </summary>
        public bool UpdateMultiConfStatus(IDeviceBrick deviceBrick, string multiConf, string activeConf)
        {
            IAttribute confMode = deviceBrick?.ExtraDataParametersManager?.GetAttribute(ApplicativeStatesPath + "ConfMode");
            IAttribute activeConfiguration = deviceBrick?.ExtraDataParametersManager?.GetAttribute(ApplicativeStatesPath + "ActiveConf");
            return confMode != null && activeConfiguration != null &&
                   confMode.ChangeFrom(this, multiConf, true) & activeConfiguration.ChangeFrom(this, activeConf, true);
        }

        /// <summary>
        /// Reads a 16-bit parameter of the drive; false when the drive is not reachable or
        /// refuses the read.
        /// </summary>
        public bool ReadParameterOnline(ushort address, IDeviceBrick deviceBrick, out uint value)
        {
            value = 0;
            var protocolsManager = deviceBrick?.ProtocolsManager;
            if (protocolsManager == null || protocolsManager.IsInTimeout())
            {
                return false;
            }
            object[] response = protocolsManager.ExecuteCommunicationService("ReadParamsNonCons", address);
            if (response != null && response.Length >= 2 && response[0] is bool succeeded && succeeded &&
                response[1] is ReadParamResult[] results && results.Length == 1 && results[0].result == eReadWriteParam.OK)
            {
                value = results[0].value;
                return true;
            }
            return false;
        }

        /// <summary>
        /// Writes a 16-bit parameter of the drive; true when the drive accepts it. A write the
        /// caller knows changes nothing (valueChanges false) is not sent and succeeds.
        /// </summary>
        public bool WriteParamOnline(IDeviceBrick deviceBrick, ushort address, uint value, bool valueChanges = true)
        {
            if (!valueChanges)
            {
                return true;
            }
            var protocolsManager = deviceBrick?.ProtocolsManager;
            if (protocolsManager == null || protocolsManager.IsInTimeout())
            {
                return false;
            }
            var parameters = new Dictionary<ushort, WriteParamArgs> { { address, new WriteParamArgs { type = eType.UINT16, value = value } } };
            object[] response = protocolsManager.ExecuteCommunicationService("WriteParamsNonCons", parameters);
            return response != null && response.Length >= 2 && response[0] is bool succeeded && succeeded &&
                   response[1] is eReadWriteParam[] results && results.Length == 1 && results[0] == eReadWriteParam.OK;
        }

        /// <summary>The factory settings mode the drive holds, from its CGTY parameter; the maker's own when it cannot be read.</summary>
        public FactorySettingsOptions.FactorySettingsMode GetFactorySettingsModeOnline(IDeviceBrick deviceBrick)
        {
            return ReadParameterOnline(CgtyAddress, deviceBrick, out uint value)
                ? (FactorySettingsOptions.FactorySettingsMode)value
                : FactorySettingsOptions.FactorySettingsMode.FACTORY_SETTINGS_OFF;
        }

        /// <summary>
        /// The path, on the drive, of an Ethernet configuration file, as the parameter named (for
        /// example "Ethernet_Embedded_File_Path") of the project's Ethernet files configuration
        /// holds it; null when the project has none.
        /// </summary>
        public string GetFilePathForEthernet(IDeviceBrick deviceBrick, string parameterId)
        {
            return deviceBrick?.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration(EthernetFilesConfiguration)
                ?.GetParameter(parameterId)?.GetAttribute("Value")?.AsString();
        }

        /// <summary>The factory settings mode the project holds, from its CGTY parameter; the maker's own when it has none.</summary>
        public FactorySettingsOptions.FactorySettingsMode GetFactorySettingsModeFromCgty(IDeviceBrick deviceBrick)
        {
            // An enumerated attribute gives its number as object, its label as string.
            object cgty = deviceBrick?.ParametersManager?.GetAttribute(CgtyValuePath)?.AsObject();
            return cgty is System.IConvertible && !(cgty is string)
                ? (FactorySettingsOptions.FactorySettingsMode)System.Convert.ToUInt32(cgty, System.Globalization.CultureInfo.InvariantCulture)
                : FactorySettingsOptions.FactorySettingsMode.FACTORY_SETTINGS_OFF;
        }

        /// <summary>Swaps the two bytes of each 16-bit word in place, for words the drive sends high byte first; returns the same array.</summary>
        public static byte[] SwapAlternateBytes(byte[] data)
        {
            for (int i = 0; i + 1 < data.Length; i += 2)
            {
                byte first = data[i];
                data[i] = data[i + 1];
                data[i + 1] = first;
            }
            return data;
        }
    }
}
