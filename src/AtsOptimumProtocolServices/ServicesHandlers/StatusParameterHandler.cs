/*
 * Reports the device's current HMIS status as a HmisParameterEnumValues member, read through the
 * DeviceStatusHandler handed to the base class.
 */
using static AtsOptimumServicesCommon.ParameterEnums;
using CommonDtmComponent.ServicesHandlers;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumProtocolServices.ServicesHandlers
{
    public class StatusParameterHandler : DTMStatusParameterHandler
    {
        public StatusParameterHandler(IDeviceBrick deviceBrick, DeviceStatusHandler deviceStatusHandler)
            : base(deviceBrick, deviceStatusHandler)
        {
        }

        /// <summary>
        /// Casts the raw HMIS read to HmisParameterEnumValues and returns it boxed as object.
        /// </summary>
        public override object GetHmisValue()
        {
            // Get the Current HMIS Value
            return (HmisParameterEnumValues)_deviceStatusHandler.ReadHmisParameter();
        }
    }
}
