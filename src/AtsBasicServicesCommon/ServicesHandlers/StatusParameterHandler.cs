/*
 * Supplies the HMIS status to the shared status-parameter logic, typed as HmisParameterEnumValues
 * so callers can compare it to named members.
 */
using AtsBasicServicesCommon.Utilities;
using CommonDtmComponent.ServicesHandlers;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicServicesCommon.ServicesHandlers
{
    public class StatusParameterHandler : DTMStatusParameterHandler
    {
        public StatusParameterHandler(IDeviceBrick deviceBrick
            , DeviceStatusHandler deviceStatusHandler)
            : base(deviceBrick, deviceStatusHandler)
        {
        }

        ///<inheritdoc />
        public override object GetHmisValue()
        {
            // The enum is returned boxed as object; codes without a member stay unnamed numeric
            // enum values.
            return (AtsBasicParameterEnums.HmisParameterEnumValues)_deviceStatusHandler.ReadHmisParameter();
        }
    }
}
