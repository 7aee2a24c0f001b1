/*
 * Supplies the current fault to the shared status-attribute logic, typed as this device's fault
 * enum.
 */
using AtsBasicServicesCommon.Utilities;
using CommonDtmComponent.ServicesHandlers;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicServicesCommon.ServicesHandlers
{
    public class StatusAttributeHandler : DTMStatusAttributeHandler
    {
        public StatusAttributeHandler(IDeviceBrick deviceBrick
            , DeviceStatusHandler deviceStatusHandler)
            : base(deviceBrick, deviceStatusHandler)
        {
        }

        ///<inheritdoc />
        public override object GetCurrentFault()
        {
            // A code with no named member still casts, giving an unnamed LftParameterEnumValues
            // value.
            return (AtsBasicParameterEnums.LftParameterEnumValues)_deviceStatusHandler.ReadCurrentFault();
        }
    }
}
