/*
 * Reads the device's current fault code through the shared status handler and returns it as an LFT
 * parameter enumeration value.
 */
using static AtsOptimumServicesCommon.ParameterEnums;
using CommonDtmComponent.ServicesHandlers;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumProtocolServices.ServicesHandlers
{
    public class StatusAttributeHandler : DTMStatusAttributeHandler
    {
        public StatusAttributeHandler(IDeviceBrick deviceBrick, DeviceStatusHandler deviceStatusHandler)
            : base(deviceBrick, deviceStatusHandler)
        {
        }

        public override object GetCurrentFault()
        {
            // Get the Current Fault Value
            ushort? currentFaultValue = _deviceStatusHandler?.ReadCurrentFault();

            // Returned as object, so callers receive the enum member rather than the raw numeric
            // code.
            return (LftParameterEnumValues)currentFaultValue;
        }
    }
}
