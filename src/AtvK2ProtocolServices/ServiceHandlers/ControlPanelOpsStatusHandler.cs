/*
 * Overrides two status checks of the shared control-panel handler by reading the drive's HMIS
 * parameter through the inherited _deviceStatusHandler and comparing the cast enum value. The
 * constructor only passes its collaborators to the base class.
 */
using ATVK2ServicesCommon.Utilities;
using ArchitectureLayer.Log;
using CommonDtmComponent.Handlers;
using CommonDtmShared.DeviceConfigurationCountersImpl;
using CommonDtmShared.Extensions;
using ArchitectureLayer.Extensibility.Ui;
using CommonDtmComponent.ServicesHandlers;
using CommonDtmShared;
using System.Runtime.InteropServices.ComTypes;

namespace AtvK2ProtocolServices.ServiceHandlers
{
    public class ControlPanelOpsStatusHandler : DTMControlPanelOpsStatusHandler
    {
        #region Constructor

        public ControlPanelOpsStatusHandler(RENLAVO.SysDev.Architecture.IDeviceBrick deviceBrick, CommonDtmShared.DeviceStatusHandler deviceStatusHandler, StatusParameterHandler statusParameterHandler, K2DTMStatusAttributeHandler statusAttributeHandler)
            : base(deviceBrick, deviceStatusHandler, statusParameterHandler, statusAttributeHandler)
        {
        }

        #endregion

        #region Protected methods

        /// <summary>
        /// Reports STO only when the HMIS value equals TORQUE. Every other HMIS state returns
        /// false.
        /// </summary>
        protected override bool IsDeviceAtSto()
        {
            var hmisValues = _deviceStatusHandler?.ReadHmisParameter();
            return (ParameterEnums.HmisParameterEnumValues)hmisValues!.Value == ParameterEnums.HmisParameterEnumValues.TORQUE;
            
        }

        /// <summary>
        /// Returns true when the motor runs, when HMIS is FREE_PST, or when HMIS is DEC_RAMP
        /// without current injection. For example, DEC_RAMP with motorRunning false and
        /// currentInjection true gives false. HMIS is read on each call, so the result follows the
        /// drive's latest state.
        /// </summary>
        protected override object RunOperation(bool motorRunning, bool currentInjection)
        {
            
                var hmisValues = _deviceStatusHandler?.ReadHmisParameter();
            ParameterEnums.HmisParameterEnumValues hmisParameterEnumValues = (ParameterEnums.HmisParameterEnumValues)hmisValues!.Value;
            return (motorRunning || hmisParameterEnumValues == ParameterEnums.HmisParameterEnumValues.FREE_PST || (hmisParameterEnumValues == ParameterEnums.HmisParameterEnumValues.DEC_RAMP && !currentInjection));
        }
        #endregion
    }
}
