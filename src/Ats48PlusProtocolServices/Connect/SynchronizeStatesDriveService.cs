/*
 * Refreshes the drive's status information each time the service runs. The constructor builds one
 * DeviceStatusHandler. BeforeExecute then creates the parameter, attribute and control-panel
 * handlers around it, so it must run before DoExecute. DoExecute updates the handlers in turn and
 * then sets the last-fault label from their values. EndExecute clears the status attributes and
 * releases the shared device status handler.
 */
namespace Ats48PlusProtocolServices.Connect
{
    using System;
    using ArchitectureLayer.Architecture.Attributes;
    using ArchitectureLayer.Services;
    using RENLAVO.FM;
    using RENLAVO.SysDev.Architecture;
    using RENLAVO.SysDev.System;
    using ATS48PlusServicesCommon;
    using ParametersManager.Architecture;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Configurations;
    using ATS48PlusServicesCommon.ServicesHandlers;
    using ATS48PlusServicesCommon.Utilities;
    using Ats48PlusSystemServices;

    /// <summary>
    /// Synchronize States Drive Service 
    /// </summary>
    public class SynchronizeStatesDriveService : SynchronousService
    {
        private readonly IDeviceBrick _deviceBrick;
        private readonly SystemDeviceBrick _systemDeviceBrick;
        /// <summary>
        /// Resolved once in the constructor by a domain-qualified id. UpdateLastFaultInformation
        /// reads the AlarmAndFaultStatus configuration from it.
        /// </summary>
        private readonly ParametersManagerBrick _environmentPm;
        private readonly DeviceStatusHandler _deviceStatusHandler;
        private const string ServiceId = "StatesSynchro";
        private StatusAttributeHandler _statusAttributeHandler;
        private StatusParameterHandler _statusParameterHandler;
        private ControlPanelOpsStatusHandler _controlPanelOpsStatusHandler;

        public SynchronizeStatesDriveService(IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            this._deviceBrick = serviceOwner;
            // When the parent device is not a SystemDeviceBrick the field stays null and is passed
            // to DeviceStatusHandler as null.
            if (this._deviceBrick.ParentDevice is SystemDeviceBrick systemDevice)
            {
                this._systemDeviceBrick = systemDevice;
            }

            this._environmentPm = this._deviceBrick.Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(this._deviceBrick.Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            this._deviceStatusHandler = new DeviceStatusHandler(_deviceBrick, _systemDeviceBrick);
        }

        public override bool BeforeExecute()
        {
            bool returnValue = base.BeforeExecute();
            // Runs after the base setup and creates fresh handlers on every execution, replacing
            // those from any earlier run.
            this.Initialize();
            return returnValue;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // The result is always {true}, whatever the status updates do.
            object[] returnValue = new object[] { true };

            try
            {
                _statusParameterHandler.UpdateStatusParameter();
                _statusAttributeHandler.UpdateStatusAttributes();
                _controlPanelOpsStatusHandler.UpdateStatus();
                // Runs last because it reads the HMIS value from the parameter handler and the
                // current fault from the attribute handler after both have been updated.
                UpdateLastFaultInformation();
            }
            catch (Exception ex)
            {
            }
            return returnValue;
        }

        public override void EndExecute()
        {
            try
            {
                // The null-conditional call covers an EndExecute that runs before Initialize has
                // created the attribute handler.
                _statusAttributeHandler?.ClearStatusAttributes();
                this._deviceStatusHandler.ReleaseDriveStatusHandler();
                base.EndExecute();
            }
            catch (Exception ex)
            {
            }
        }

        private void Initialize()
        {
            this._statusParameterHandler = new StatusParameterHandler(this._deviceBrick, this._deviceStatusHandler);
            this._statusAttributeHandler = new StatusAttributeHandler(this._deviceBrick, this._deviceStatusHandler);
            this._controlPanelOpsStatusHandler = new ControlPanelOpsStatusHandler(this._deviceBrick, this._statusAttributeHandler, this._statusParameterHandler);
        }

        /// <summary>
        /// Update the last fault related information.
        /// </summary>
        private void UpdateLastFaultInformation()
        {
            IConfiguration lastFaultConfiguration = this._environmentPm.GetElement("MDL#ExtraDataPM|CFG#AlarmAndFaultStatus") as IConfiguration;
            if (lastFaultConfiguration != null)
            {
                IExtendedAttribute lastFaultLabelAttribute = lastFaultConfiguration.GetAttribute("FaultLabel");

                // When HMIS reports FaultSource, the label shows the current fault and that fault
                // is stored back. Otherwise the label shows the no-fault text and the stored fault
                // becomes NstEnd.
                if (_statusParameterHandler.GetHmisValue() == Ats48PlusParameterEnums.HmisParameterEnumValues.FaultSource)
                {
                    Ats48PlusParameterEnums.LftParameterEnumValues currentFaultEnumValue = _statusAttributeHandler.GetCurrentFault();
                    lastFaultLabelAttribute.ChangeFrom(this, currentFaultEnumValue);
                    _statusAttributeHandler.SetCurrentFault(currentFaultEnumValue);
                }
                else
                {
                    lastFaultLabelAttribute.ChangeFrom(this, Properties.Resource.No_Fault_Lbl);
                    _statusAttributeHandler.SetCurrentFault(Ats48PlusParameterEnums.LftParameterEnumValues.NstEnd);
                }
            }
        }
    }

}
