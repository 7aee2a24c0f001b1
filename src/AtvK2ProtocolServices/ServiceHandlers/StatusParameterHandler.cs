/*
 * Supplies the HMIS status value by reading it through the device status handler and returning it
 * boxed as the HMIS enum, with no range check on the cast.
 */
using ArchitectureLayer.Log;
using CommonDtmComponent.ServicesHandlers;
using CommonDtmShared.Extensions;
using ATVK2ServicesCommon.Utilities;

namespace AtvK2ProtocolServices.ServiceHandlers
{
    public class StatusParameterHandler : DTMStatusParameterHandler
    {
        public StatusParameterHandler(RENLAVO.SysDev.Architecture.IDeviceBrick deviceBrick, CommonDtmShared.DeviceStatusHandler deviceStatusHandler)
            : base(deviceBrick, deviceStatusHandler)
        {
        }

        public override object GetHmisValue()
        {
            var value = _deviceStatusHandler.ReadHmisParameter();
            return (ParameterEnums.HmisParameterEnumValues)value;
        }
    }
}
