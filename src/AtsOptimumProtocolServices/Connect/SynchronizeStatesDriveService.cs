/*
 * Refreshes the drive's state values on each execution. BeforeExecute builds a fresh set of status
 * handlers that share one DeviceStatusHandler. DoExecute has them update the status parameters,
 * attributes and control panel status, then sets the fault label. EndExecute clears the status
 * attributes and releases the drive status handler. The environment extra-data parameter model
 * supplies the fault label configuration.
 */
using AtsOptimumProtocolServices.ServicesHandlers;
using CommonDtmShared;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using System;
using ArchitectureLayer.Services;
using AtsOptimumProtocolServices.Properties;
using static AtsOptimumServicesCommon.ParameterEnums;
using ParametersManager.Valorizations.Attributes;

namespace AtsOptimumProtocolServices.Connect
{
    internal class SynchronizeStatesDriveService : SynchronousService
    {
        private DeviceStatusHandler _deviceStatusHandler;
        private StatusAttributeHandler _statusAttributeHandler;
        private StatusParameterHandler _statusParameterHandler;
        private ControlPanelOpsStatusHandler _controlPanelOpsStatusHandler;
        private readonly IDeviceBrick _deviceBrick;
        private readonly SystemDeviceBrick _systemDeviceBrick;
        private readonly ParametersManagerBrick _environmentPm;

        /// <summary>
        /// The parent system brick and the environment model are set only when the owner's parent
        /// is a SystemDeviceBrick; otherwise both stay null and the fault label update does
        /// nothing.
        /// </summary>
        public SynchronizeStatesDriveService(IDeviceBrick serviceOwner) : base("StatesSynchro", serviceOwner)
        {
            _deviceBrick = serviceOwner;
            if (_deviceBrick != null)
            {
                var systemDeviceBrick = _deviceBrick.ParentDevice as SystemDeviceBrick;
                if (systemDeviceBrick != null)
                {
                    _systemDeviceBrick = systemDeviceBrick;
                    _environmentPm = _deviceBrick.Kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(_deviceBrick.Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                }
            }
        }

        public override bool BeforeExecute()
        {
            var executeResult = base.BeforeExecute();
            // Handlers are rebuilt on every execution, after base.BeforeExecute.
            Initialize();
            return executeResult;
        }

        public override void EndExecute()
        {
            try
            {
                // base.EndExecute runs after the attributes are cleared and the drive handler is
                // released.
                _statusAttributeHandler?.ClearStatusAttributes();
                _deviceStatusHandler?.ReleaseDriveStatusHandler();
                base.EndExecute();
            }
            catch (Exception)
            {
                // ignored
            }
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            var status = false;
            try
            {
                // Updates run in this order; status becomes true only when none of them threw, and
                // exceptions are swallowed.
                _statusParameterHandler?.UpdateStatusParameter();
                _statusAttributeHandler?.UpdateStatusAttributes();
                _controlPanelOpsStatusHandler?.UpdateStatus();
                UpdateLastFaultInformation();
                status = true;
            }
            catch (Exception)
            {
                // ignored
            }
            return new object[] { status };
        }

        private void Initialize()
        {
            // One DeviceStatusHandler is shared by all handlers. The control panel handler also
            // takes the parameter and attribute handlers, so those are created first.
            _deviceStatusHandler = new DeviceStatusHandler(_deviceBrick, _systemDeviceBrick);
            _statusParameterHandler = new StatusParameterHandler(_deviceBrick, _deviceStatusHandler);
            _statusAttributeHandler = new StatusAttributeHandler(_deviceBrick, _deviceStatusHandler);
            _controlPanelOpsStatusHandler = new ControlPanelOpsStatusHandler(_deviceBrick, _deviceStatusHandler, _statusParameterHandler, _statusAttributeHandler);
        }

        private void UpdateLastFaultInformation()
        {
            // Without this configuration, nothing is changed.
            var faultAndAlarmStatusCfg = _environmentPm?.GetElement("MDL#ExtraDataPM|CFG#AlarmAndFaultStatus") as IConfiguration;
            if (faultAndAlarmStatusCfg != null)
            {
                var faultLabelAttr = faultAndAlarmStatusCfg.GetAttribute("FaultLabel");
                var hmisValue = _deviceStatusHandler?.ReadHmisParameter();
                // When the HMIS value is 0x17, the current fault is written to the label and
                // stored back; otherwise the label gets the no-fault text and the stored fault is
                // reset to bNoFault.
                if (hmisValue.Value == 0x17)
                {
                    var faultValue = (LftParameterEnumValues)_statusAttributeHandler?.GetCurrentFault();
                    ((IAttribute)faultLabelAttr).ChangeFrom(this, faultValue, true);
                    _statusAttributeHandler?.SetCurrentFault(faultValue);
                }
                else
                {
                    ((IAttribute)faultLabelAttr).ChangeFrom(this, Resources.No_Fault_Lbl, true);
                    _statusAttributeHandler?.SetCurrentFault(LftParameterEnumValues.bNoFault);
                }
            }

        }
    }
}
