using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmShared
{
    /// <summary>
    /// Restores a drive's factory settings online: writes the restore command (64) into the
    /// drive's factory settings parameter (FCS), at the Modbus address its descriptor holds in
    /// the device model (mbAddress).
    /// </summary>
    public class DeviceFactorySettingHandler
    {
        private const string FactorySettingsAddressPath = "MDL#DeviceParameters|CFG#RAM|PRM#FCS|ATB#mbAddress";
        private const uint RestoreFactorySettings = 64;

        private readonly IDeviceBrick _deviceBrick;

        public DeviceFactorySettingHandler(IDeviceBrick deviceBrick)
        {
            _deviceBrick = deviceBrick;
        }

        /// <summary>True when the drive accepted the command; false offline or without the parameter in the model.</summary>
        public bool ExecuteFactorySettingsInDevice()
        {
            UInt16Attribute address = _deviceBrick?.ParametersManager?.GetAttribute(FactorySettingsAddressPath) as UInt16Attribute;
            return address != null && new DriveFunctionsUtility().WriteParamOnline(_deviceBrick, address.Value, RestoreFactorySettings);
        }
    }
}
