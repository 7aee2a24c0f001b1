using static AtsOptimumServicesCommon.ParameterEnums;
using CommonDtmComponent.Handlers;
using CommonDtmComponent.ServicesHandlers;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;

namespace AtsOptimumProtocolServices.ServicesHandlers
{
    public class ControlPanelOpsStatusHandler : DTMControlPanelOpsStatusHandler
    {
        public ControlPanelOpsStatusHandler(IDeviceBrick deviceBrick, DeviceStatusHandler deviceStatusHandler,
            StatusParameterHandler statusParameterHandler, StatusAttributeHandler statusAttributeHandler)
            : base(deviceBrick, deviceStatusHandler, statusParameterHandler, statusAttributeHandler)
        {
        }

        /// <summary>
        /// Check the current state of the device is in Safe Torque OFF state.
        /// </summary>
        protected override bool IsDeviceAtSto()
        {
            // Get the current HMIS value
            var hmisValue = _deviceStatusHandler?.ReadHmisParameter();

            // STO Values of HMIS
            return (hmisValue == (ushort)HmisParameterEnumValues.StoOrGotoUnpowered);
        }

        protected override object RunOperation(bool motorRunning, bool currentInjection)
        {
            // Get the current HMIS value
            var hmisValue = _deviceStatusHandler?.ReadHmisParameter();
            // A null HMIS read throws an InvalidOperationException here.
            var hmisParameterEnumValue = (HmisParameterEnumValues)hmisValue;

            // Device is run if motor is running or deviceState is autotuning or  
            //autotuning & current Injection, then return true.
            return motorRunning || hmisParameterEnumValue == HmisParameterEnumValues.Autotuning || 
                (hmisParameterEnumValue == HmisParameterEnumValues.CurrentInjection && !currentInjection);
        }
    }
}
