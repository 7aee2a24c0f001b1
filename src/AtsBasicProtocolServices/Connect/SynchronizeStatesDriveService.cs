/*
 * Refreshes the drive's status information in the extra-data parameter model each time the service
 * runs. BeforeExecute builds a new set of handlers that all share one DeviceStatusHandler.
 * DoExecute then updates status parameters, status attributes, control panel status and the
 * last-fault label, in that order. EndExecute clears the attributes and releases the shared
 * handler, so BeforeExecute must run first to create the handlers the other two use.
 */
using RENLAVO.SysDev.Architecture;
using AtsBasicServicesCommon.ServicesHandlers;
using CommonDtmComponent.ServicesHandlers;
using CommonDtmShared;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using AtsBasicProtocolServices.Properties;
using static AtsBasicServicesCommon.Utilities.AtsBasicParameterEnums;

namespace AtsBasicProtocolServices.Connect
{
    public class SynchronizeStatesDriveService : SynchronousService
    {
        private readonly IDeviceBrick _deviceBrick;
        private readonly SystemDeviceBrick _systemDeviceBrick;
        private readonly ParametersManager.Architecture.ParametersManagerBrick _environmentPm;
        private DeviceStatusHandler _deviceStatusHandler;
        private const string ServiceId = "StatesSynchro";
        /// <summary>
        /// The HMIS status reading that UpdateLastFaultInformation treats as a fault; any other
        /// reading shows the no-fault label.
        /// </summary>
        private const ushort HmisStatusFault = 23;
        private StatusAttributeHandler _statusAttributeHandler;
        private StatusParameterHandler _statusParameterHandler;
        private ControlPanelOpsStatusHandler _controlPanelOpsStatusHandler;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public SynchronizeStatesDriveService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
            // The system brick and extra-data model are kept only when the owner's parent is a
            // SystemDeviceBrick. Otherwise both stay null, and UpdateLastFaultInformation finds no
            // configuration and does nothing.
            if (_deviceBrick.ParentDevice is SystemDeviceBrick deviceBrick)
            {
                _systemDeviceBrick = deviceBrick;
                _environmentPm = _deviceBrick.Kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>(_deviceBrick.Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            }
        }

        #region IService
        /// <summary>
        /// Before Execute
        /// </summary>
        /// <returns></returns>
        public override bool BeforeExecute()
        {
            bool result = base.BeforeExecute();
            // Handlers are recreated on every run, replacing those released by the previous
            // EndExecute.
            Initialize();
            return result;
        }

        public override void EndExecute()
        {
            try
            {
                // Attributes are cleared before the shared status handler they were built on is
                // released.
                _statusAttributeHandler?.ClearStatusAttributes();
                _deviceStatusHandler.ReleaseDriveStatusHandler();
                base.EndExecute();
            }
            catch (System.Exception)
            {

            }

        }

        /// <summary>
        /// DoExecute
        /// </summary>
        /// <param name="arguments"></param>
        /// <returns></returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = new object[1];
            // The result is always { true }, because any exception from the updates is swallowed.
            result[0] = true;

            try
            {
                _statusParameterHandler.UpdateStatusParameter();
                _statusAttributeHandler.UpdateStatusAttributes();
                _controlPanelOpsStatusHandler.UpdateStatus();
                UpdateLastFaultInformation();
            }
            catch (System.Exception)
            {

            }

            return result;
        }

        #endregion

        /// <summary>
        /// Method to Initialize
        /// </summary>
        private void Initialize()
        {
            _deviceStatusHandler = new DeviceStatusHandler(_deviceBrick, _systemDeviceBrick);
            _statusParameterHandler = new StatusParameterHandler(_deviceBrick, _deviceStatusHandler);
            _statusAttributeHandler = new StatusAttributeHandler(_deviceBrick, _deviceStatusHandler);
            // The control panel handler receives the parameter and attribute handlers, so it works
            // from the same shared status handler they use.
            _controlPanelOpsStatusHandler = new ControlPanelOpsStatusHandler(_deviceBrick, _deviceStatusHandler, _statusParameterHandler, _statusAttributeHandler);
        }

        private void UpdateLastFaultInformation()
        {
            var alarmAndFaultStatus = _environmentPm?.GetElement("MDL#ExtraDataPM|CFG#AlarmAndFaultStatus") as IConfiguration;
            if (alarmAndFaultStatus != null)
            {
                var faultLabel = alarmAndFaultStatus.GetAttribute("FaultLabel");
                var atsBasicHmisFaultValue = _deviceStatusHandler?.ReadHmisParameter();
                // A fault reading puts the attribute handler's current fault into the label and
                // stores it back. Any other reading shows the no-fault text and resets the stored
                // fault to NoFault.
                if (atsBasicHmisFaultValue.Value == HmisStatusFault)
                {
                    var faultValue = (LftParameterEnumValues)_statusAttributeHandler.GetCurrentFault();
                    faultLabel.ChangeFrom(this, faultValue, true);
                    _statusAttributeHandler.SetCurrentFault(faultValue);

                }
                else
                {
                    faultLabel.ChangeFrom(this, Resource.No_Fault_Lbl, true);
                    _statusAttributeHandler.SetCurrentFault(LftParameterEnumValues.NoFault);
                }
            }
        }
    }
}
