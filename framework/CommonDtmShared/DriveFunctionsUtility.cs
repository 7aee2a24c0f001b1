using ParametersManager.Valorizations.Attributes;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmShared
{
    /// <summary>
    /// Reads the device states that the DTM keeps offline in its Environment model, such as
    /// "CusConf1Value", set while a customer configuration is stored in the device.
    /// </summary>
    public class DriveFunctionsUtility
    {
        private const string DeviceStatePath = "MDL#Environment|CFG#States|CFG#DeviceStates|PRM#{0}|ATB#value";

        /// <summary>True when the device state is set; false for an unknown state or device.</summary>
        public bool ReadDeviceStateParamOffline(IDeviceBrick deviceBrick, string deviceStateName)
        {
            IAttribute attribute = deviceBrick?.ExtraDataParametersManager?.GetAttribute(string.Format(DeviceStatePath, deviceStateName));
            return attribute != null && attribute.AsBoolean();
        }
    }
}
