/*
 * Refreshes a drive's status and a few RAM parameter values once per acquisition cycle.
 * BeforeExecute builds a fresh set of status handlers and caches the RAM "Value" attributes of
 * IL1R, CMD, CMD1 and CMD3. DoExecute then has the handlers update their status, writes the last
 * fault label into the environment parameter model, and reads the four parameters in one
 * ReadParamsNonCons request before writing them into the cached attributes. _currentParamValues
 * survives between cycles, so the last good values are written again when a read fails. EndExecute
 * clears the status attributes and then releases the shared drive status handler.
 */
#region Imports

using System;
using System.Collections.Generic;
using RENLAVO.SysDev.Architecture;
using AtvK2ProtocolServices.Properties;
using AtvK2ProtocolServices.ServiceHandlers;
using ATVK2ServicesCommon.Utilities.ParameterEnums;
using ArchitectureLayer.Services;
using CommonDtmShared;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Model;
using DriveTransportServices.DriveTransportTypes;

#endregion

namespace AtvK2ProtocolServices.Connect
{
    /// <summary>
    /// StateSynchroService class
    /// </summary>
    internal class StateSynchroDriveService : SynchronousService
    {
        #region Private Variables

        /// <summary>
        /// The constructor sets the readonly brick and parameter-manager fields only when the
        /// owner's parent is a SystemDeviceBrick; otherwise they stay null.
        /// </summary>
        private readonly IDeviceBrick _deviceBrick;
        private readonly SystemDeviceBrick _systemDeviceBrick;
        private readonly ParametersManagerBrick _environmentPm;

        private DeviceStatusHandler _deviceStatusHandler;
        private K2DTMStatusAttributeHandler _statusAttributeHandler;
        private StatusParameterHandler _statusParameterHandler;
        private ControlPanelOpsStatusHandler _controlPanelOpsStatusHandler;

        private readonly IParametersManagerPort _devicePm;
        private IModel _deviceModel;
        private IConfiguration _ramConfiguration;
        private IAttribute _il1RAttribute;
        private IAttribute _cmdAttribute;
        private IAttribute _cmd1Attribute;
        private IAttribute _cmd3Attribute;
        private Dictionary<string, ushort> _currentParamValues;

        /// <summary>
        /// Each index is the position of that parameter's result in the reply array. It matches the
        /// order of the addresses in the request, so index 1 holds the result for address 8501.
        /// </summary>
        private readonly ushort _il1RParameterIndex = 0;
        private readonly ushort _il1RParameterAdd = 5202;//IL1R

        private readonly ushort _cmdParameterAdd = 8501;//CMD
        private readonly ushort _cmd1ParameterAdd = 8511;//CMD1
        private readonly ushort _cmd3ParameterAdd = 8513;//CMD3

        private readonly ushort _cmdParameterIndex = 1;
        private readonly ushort _cmd1ParameterIndex = 2;
        private readonly ushort _cmd3ParameterIndex = 3;
        #endregion

        #region constructors

        /// <summary>
        /// Constructor to initialize the name 
        /// </summary>
        public StateSynchroDriveService(IDeviceBrick serviceOwner)
            : base("StatesSynchro", serviceOwner)
        {
            _deviceBrick = serviceOwner;
            if (_deviceBrick != null)
            {
                // Without a SystemDeviceBrick parent, _devicePm leaves _deviceModel and every
                // cached attribute null in InitializeParameters.
                var systemDeviceBrick = _deviceBrick.ParentDevice as SystemDeviceBrick;
                if (systemDeviceBrick != null)
                {
                    _systemDeviceBrick = systemDeviceBrick;
                    _devicePm = _deviceBrick.ParametersManager;
                    // The environment parameter manager is looked up by an ID made from the
                    // kernel's DomainId plus a fixed suffix. It is null when Kernel is null.
                    _environmentPm = _deviceBrick.Kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(_deviceBrick.Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                }
            }
        }

        #endregion

        #region Base Service related Methods

        public override bool BeforeExecute()
        {
            // Handlers and cached attributes are rebuilt before every execution, so each run works
            // with objects bound to the current device. The base result is still what is returned.
            var state = base.BeforeExecute();
            Initialize();
            InitializeParameters();
            return state;
        }

        public override void EndExecute()
        {
            try
            {
                // The status attributes are cleared before the drive status handler they depend on
                // is released. Any exception here is swallowed so teardown never propagates an
                // error.
                _statusAttributeHandler?.ClearStatusAttributes();
                _deviceStatusHandler?.ReleaseDriveStatusHandler();
                base.EndExecute();
            }
            catch (Exception)
            {
                // Suppress the this exception
            }
        }
        #endregion

        #region SynchronousService Methods

        /// <summary>
        /// This method gets called just before acquisition cycle ends
        /// It updates all the state values onto the environment PM
        /// </summary>
        /// <returns></returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // The result is a one-element array holding true only if every step below finished. A
            // throw skips the remaining steps and yields false.
            var isExecuted = false;
            try
            {
                // The status parameter and attribute handlers run before the control panel
                // handler, which is built with both of them.
                _statusParameterHandler?.UpdateStatusParameter();
                _statusAttributeHandler?.UpdateStatusAttributes();
                _controlPanelOpsStatusHandler?.UpdateStatus();
                UpdateLastFaultInformation();
                ReadAndUpdateParameterSwitchingValues();
                isExecuted = true;
            }
            catch (Exception)
            {
                // Suppress the this exception
            }
            return new object[] { isExecuted };
        }
        #endregion

        #region private methods

        private void Initialize()
        {
            // The drive status handler must be created first because all three other handlers
            // receive it. The control panel handler comes last since it also takes the other two.
            _deviceStatusHandler = new DeviceStatusHandler(_deviceBrick, _systemDeviceBrick);
            _statusParameterHandler = new StatusParameterHandler(_deviceBrick, _deviceStatusHandler);
            _statusAttributeHandler = new K2DTMStatusAttributeHandler(_deviceBrick, _deviceStatusHandler);
            _controlPanelOpsStatusHandler = new ControlPanelOpsStatusHandler(_deviceBrick, _deviceStatusHandler, _statusParameterHandler, _statusAttributeHandler);
        }

        private void InitializeParameters()
        {
            if (_devicePm != null)
            {
                _deviceModel = _devicePm.GetModel("DeviceParameters");
            }
            // Each lookup uses null-conditional access, so any missing model, configuration or
            // parameter leaves that attribute null instead of throwing.
            _ramConfiguration = _deviceModel?.GetConfiguration("RAM");
            _il1RAttribute = _ramConfiguration?.GetParameter("IL1R")?.GetAttribute("Value");
            _cmdAttribute = _ramConfiguration?.GetParameter("CMD")?.GetAttribute("Value");
            _cmd1Attribute = _ramConfiguration?.GetParameter("CMD1")?.GetAttribute("Value");
            _cmd3Attribute = _ramConfiguration?.GetParameter("CMD3")?.GetAttribute("Value");
        }

        private void UpdateLastFaultInformation()
        {
            // Fault information is written to the AlarmAndFaultStatus configuration of the
            // environment model. Nothing happens when that configuration is not found.
            var alarmAndFaultStatusConfiguration = _environmentPm?.GetElement("MDL#ExtraDataPM|CFG#AlarmAndFaultStatus") as IConfiguration;

            if (alarmAndFaultStatusConfiguration != null)
            {
                var currentFaultAttr = alarmAndFaultStatusConfiguration.GetAttribute("FaultLabel");

                var statusValue = _deviceStatusHandler?.ReadHmisParameter();

                // When the HMIS reading equals 23, the label is set to the attribute handler's
                // current fault and that fault is stored back. Any other value sets the No_Fault
                // resource label and resets the stored fault to NoFault.
                if (statusValue.Value == 23)
                {
                    var currentFaultValue = (LftParameterEnumValues)(_statusAttributeHandler?.GetCurrentFault());
                    currentFaultAttr.ChangeFrom(this, currentFaultValue, true);
                    _statusAttributeHandler?.SetCurrentFault(currentFaultValue);
                }
                else
                {
                    currentFaultAttr.ChangeFrom(this, Resources.No_Fault_Lbl, true);
                    _statusAttributeHandler?.SetCurrentFault(LftParameterEnumValues.NoFault);
                }
            }
        }

        private void ReadAndUpdateParameterSwitchingValues()
        {
            object[] result=null;

            // No request is sent while the protocol is in timeout or preparing to release
            // communication. In that case result stays null and only the cached values are
            // rewritten.
            if (!_systemDeviceBrick.ProtocolsManager.IsInTimeout() && !_systemDeviceBrick.ProtocolsManager.IsPrepareToReleaseCommunicationInProgress())
            {
                // The order of these addresses fixes the order of the results read back through
                // the index fields.
                object[] commandArguments = { _il1RParameterAdd, _cmdParameterAdd, _cmd1ParameterAdd, _cmd3ParameterAdd };
                result = _systemDeviceBrick.ProtocolsManager.ExecuteCommunicationService("ReadParamsNonCons", commandArguments);
            }

            if (result != null)
            {
                const int status = 0;
                const int arrayOfResults = 1;
                const int totalResultParams = 2;

                // A reply is used only if it has at least a status and a result array, and the
                // status is a boolean true.
                if (result.Length >= totalResultParams)
                {
                    if (result[status] is bool)
                    {
                        var isReadParamsSuccess = (bool)result[status];

                        if (isReadParamsSuccess)
                        {
                            var nonConsecutiveParameterValues = result[arrayOfResults] as ReadParamResult[];

                            if (nonConsecutiveParameterValues != null)
                            {
                                UpdateCurrentParamSetValues(nonConsecutiveParameterValues);
                            }
                        }
                    }
                }
            }

            //always update attributes. Done to guarantee FS behavior. 
            UpdateParametersOnValueChanged();
        }

        /// <summary>
        /// Writes the cached values on every cycle, even one whose read failed. Nothing is written
        /// until the first successful read fills the dictionary.
        /// </summary>
        private void UpdateParametersOnValueChanged()
        {
            if (_currentParamValues != null)
            {
                _il1RAttribute.ChangeFrom(this, _currentParamValues["IL1R"], true);
                _cmdAttribute.ChangeFrom(this, _currentParamValues["CMD"], true);
                _cmd1Attribute.ChangeFrom(this, _currentParamValues["CMD1"], true);
                _cmd3Attribute.ChangeFrom(this, _currentParamValues["CMD3"], true);
            }
        }

        private void UpdateCurrentParamSetValues(ReadParamResult[] nonConsecutiveParameterValues)
        {
            // Each successful read replaces the dictionary with a new one, casting each returned
            // value to ushort.
            _currentParamValues = new Dictionary<string, ushort>();

            if (nonConsecutiveParameterValues != null)
            {
                _currentParamValues.Add("IL1R", (ushort)nonConsecutiveParameterValues[_il1RParameterIndex].value);
                _currentParamValues.Add("CMD", (ushort)nonConsecutiveParameterValues[_cmdParameterIndex].value);
                _currentParamValues.Add("CMD1", (ushort)nonConsecutiveParameterValues[_cmd1ParameterIndex].value);
                _currentParamValues.Add("CMD3", (ushort)nonConsecutiveParameterValues[_cmd3ParameterIndex].value);
            }
        }
        #endregion
    }
}
