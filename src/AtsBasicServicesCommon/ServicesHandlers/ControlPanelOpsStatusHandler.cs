/*
 * Adapts the shared control-panel status logic to this device: it reads the HMIS status code
 * through the device status handler, casts it to HmisParameterEnumValues and compares it to decide
 * the STO and running states.
 */
using AtsBasicServicesCommon.Utilities;
using CommonDtmComponent.Handlers;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;

namespace AtsBasicServicesCommon.ServicesHandlers
{
    public class ControlPanelOpsStatusHandler : DTMControlPanelOpsStatusHandler
    {
        public ControlPanelOpsStatusHandler(IDeviceBrick deviceBrick
            , DeviceStatusHandler deviceStatusHandler
            , StatusParameterHandler statusParameterHandler
            , StatusAttributeHandler statusAttributeHandler)
            : base(deviceBrick, deviceStatusHandler, statusParameterHandler, statusAttributeHandler)
        {
        }

        protected override bool IsDeviceAtSto()
        {
            // _deviceStatusHandler must be set; if it is null, the ?. yields null and value.Value
            // throws InvalidOperationException.
            System.Nullable<ushort> value = _deviceStatusHandler?.ReadHmisParameter();
            return (AtsBasicParameterEnums.HmisParameterEnumValues)value.Value == AtsBasicParameterEnums.HmisParameterEnumValues.STO;
        }

        protected override object RunOperation(bool motorRunning, bool currentInjection)
        {
            System.Nullable<ushort> hmis = _deviceStatusHandler?.ReadHmisParameter();
            var hmis2 = (AtsBasicParameterEnums.HmisParameterEnumValues)hmis.Value;
            // With motorRunning false, HMIS 6 (DEC) and currentInjection true, the result is
            // false. With currentInjection false, it is true.
            return (motorRunning || hmis2 == AtsBasicParameterEnums.HmisParameterEnumValues.ACC || (hmis2 == AtsBasicParameterEnums.HmisParameterEnumValues.DEC && !currentInjection));
        }
    }
}
