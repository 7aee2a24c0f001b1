/*
 * Reads the drive's monitoring parameter group cyclically in batches and reacts to changes of the
 * PS30, DP0 and AGS RAM parameters. BeforeExecute resolves the device parameter model, its RAM
 * configuration and the monitoring group, attaches value-change handlers, and splits the group
 * into enumerators of at most 30 distinct parameters each. Each DoExecute call works only while
 * the protocol manager is neither timed out nor preparing to release communication: it moves every
 * batch enumerator forward and hands it to a fresh read group for one update step, resetting
 * enumerators that have run out. EndExecute disconnects the last group, drops the enumerators and
 * detaches the handlers. The fault-context upload runs once on the first cycle after setup, and
 * again whenever a PS30 or DP0 change qualifies.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using ArchitectureLayer.Services;
using CommonDtmServices.Update;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using AtvK2ProtocolServices.Properties;

namespace AtvK2ProtocolServices.Connect
{
    //BZ5473981 10s cycle impact for HFAST4 dtm
    /// <summary>
    /// Service to read the values of the parameters contain in the Monitoring group
    /// </summary>
    public class MonitorParametersDriveService : SynchronousService
    {
        #region Attributes

        private bool _needDisconnection;
        /// <summary>
        /// Set by BeforeExecute and again after an update step returns WriteFailed; DoExecute
        /// clears it after one Connect, so only the next group it creates gets connected.
        /// </summary>
        private bool _needConnection;
        /// <summary>
        /// Path in the environment model to the configuration whose AlarmLabel attribute
        /// UpdateAlarm rewrites.
        /// </summary>
        private const string AlarmAndFaultStatusPath = "MDL#ExtraDataPM|CFG#AlarmAndFaultStatus";
        private const string MonitoringGroup = "MonitoringParameterList";
        /// <summary>
        /// Compared, ignoring case, with the changed attribute's value in UpdateFaultContextData; a
        /// DP0 change only triggers the upload when it holds this value.
        /// </summary>
        private const string Nof = "NOF";
        private const string Ps30 = "PS30";
        private const string Dp0 = "DP0";
        private const string Ags = "AGS";

        private const string ServiceId = "MonitoringDriveService";
        private const string HmisId = "HMIS";

        /// <summary>
        /// Set by MonitoringValues and cleared by IsProtocolManagerTimedout, so the synchronized
        /// fault-context upload runs on the first DoExecute after each setup.
        /// </summary>
        private bool _initializeFaultContextDataRequired;
        /// <summary>
        /// Serializes the body of DoExecute, including the check and clearing of the fault-context
        /// flag.
        /// </summary>
        private readonly Object _lockObj = new Object();
        /// <summary>
        /// Holds the last read group built by DoExecute; EndExecute clears and disconnects only
        /// this one.
        /// </summary>
        private UpdateGroup _updateGroup;
        private IList<IParameter> _paramsToAdd;
        /// <summary>
        /// One enumerator per batch of monitoring parameters; null until MonitoringValues builds it
        /// and again after EndExecute.
        /// </summary>
        private List<IEnumerator<IParameter>> _enumeratorGroups;
        private ParametersManagerBrick _environmentPm;
        private IModel _deviceParameterModel;
        private IConfiguration _ramConfiguration;
        private K2ParametersManager.K2ParametersManagerPort _k2ParameterManagerPort;
        private IGroup _monitoringGroup;
        private IAttribute _agsValueAttribute;
        private IAttribute _showFaultDataUploadProgress;
        private IAttribute _readFaultContextAttribute;
        private IAttribute _ps30ValueAttribute;
        private IAttribute _dp0ValueAttribute;
        private IAttribute _synchronizedAttribute;

        //BZ5473981 10s cycle impact for HFAST4 dtm - 09/02/2023 [BEGIN]
        private readonly IDeviceBrick _deviceBrickInstance;
        private readonly IProtocolsManagerPort _protocolsManager;
        /// <summary>
        /// Batch size used to split the monitoring group: 65 parameters give batches of 30, 30 and
        /// 5.
        /// </summary>
        private const int AllowedParameterLimit = 30;
        //BZ5473981 10s cycle impact for HFAST4 dtm - 09/02/2023 [END]

        #endregion

        #region Constructor and AsynchronousService methods

        public MonitorParametersDriveService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            //BZ5473981 10s cycle impact for HFAST4 dtm - 09/02/2023 [BEGIN]
            _deviceBrickInstance = serviceOwner;
            // Captured once; a null owner leaves it null, and DoExecute then does no reading and
            // reports false.
            _protocolsManager = _deviceBrickInstance?.ProtocolsManager;
            //BZ5473981 10s cycle impact for HFAST4 dtm - 09/02/2023 [END]
        }

        /// <summary>
        /// Returns true only when the owner exists and setup ran without an exception; any
        /// exception is swallowed and leaves the result false.
        /// </summary>
        public override bool BeforeExecute()
        {
            //BZ5473981 10s cycle impact for HFAST4 dtm - 09/02/2023 [BEGIN]
            var success = false;
            try
            {
                if (_deviceBrickInstance != null)
                {
                    // If Kernel or ElementsProvider is null, the whole lookup yields null, which
                    // later disables batching.
                    _environmentPm = _deviceBrickInstance.Kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(_deviceBrickInstance.Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                    // If the owner's parameters manager is not a K2 port, the model, RAM
                    // configuration and monitoring group all stay null.
                    _k2ParameterManagerPort = _deviceBrickInstance.ParametersManager as K2ParametersManager.K2ParametersManagerPort;
                    _deviceParameterModel = _k2ParameterManagerPort?.GetModel("DeviceParameters");
                    if (_deviceParameterModel != null)
                    {
                        _ramConfiguration = _deviceParameterModel.GetConfiguration("RAM");
                        _monitoringGroup = _deviceParameterModel.GetGroup(MonitoringGroup);
                    }
                    // Handlers are attached before batching, so PS30, DP0 and AGS changes are
                    // tracked even when the monitoring group itself is missing.
                    RegisterForFaultAndAlarmContextParamValueChanged();
                    _needConnection = true;

                    // Batching needs both the environment model, for the fault-upload attributes,
                    // and the monitoring group.
                    if (_environmentPm != null && _monitoringGroup != null)
                    {
                        MonitoringValues();
                    }
                    success = true;
                }
            }
            catch (Exception ex)
            {
                //Nothing to do
            }
            return success;
            //BZ5473981 10s cycle impact for HFAST4 dtm - 09/02/2023 [END]
        }

        /// <summary>
        /// Exceptions are swallowed so that teardown never fails the service.
        /// </summary>
        public override void EndExecute()
        {
            try
            {
                // Only the most recently created read group is cleared and disconnected.
                if (_updateGroup != null)
                {
                    _updateGroup.ClearAllParams();
                    _updateGroup.Disconnect();
                }
                if (_needDisconnection)
                {
                    _needDisconnection = false;
                }

                _paramsToAdd = null;
                // Dropping the enumerators means a new BeforeExecute must rebuild them before
                // DoExecute can read again.
                _enumeratorGroups = null;

                if (_agsValueAttribute != null)
                {
                    // Detaching stops later value changes from updating the alarm label or running
                    // the fault-context upload.
                    _agsValueAttribute.ValueChanged -= UpdateAlarm;
                }
                if (_dp0ValueAttribute != null)
                {
                    _dp0ValueAttribute.ValueChanged -= UpdateFaultContextData;
                }

                if (_ps30ValueAttribute != null)
                {
                    _ps30ValueAttribute.ValueChanged -= UpdateFaultContextData;
                }
            }
            catch (Exception exception)
            {
                //Nothing to do
            }
        }

        //BZ5473981 10s cycle impact for HFAST4 dtm - 09/02/2023 [BEGIN]
        protected override object[] DoExecute(params object[] arguments)
        {
            // Stays empty if an exception interrupts the cycle.
            object[] result = { };
            try
            {
                if (_protocolsManager != null)
                {
                    // The whole cycle is skipped while communication is timed out or being
                    // released.
                    if (!_protocolsManager.IsInTimeout() && !_protocolsManager.IsPrepareToReleaseCommunicationInProgress())
                    {
                        lock (_lockObj)
                        {
                            // First cycle after setup: the fault-context upload runs once, under
                            // the same lock as the reads.
                            if (_initializeFaultContextDataRequired)
                            {
                                IsProtocolManagerTimedout();
                            }

                            foreach (var enumerator in _enumeratorGroups)
                            {
                                // A new read group is built for every batch on every cycle; only
                                // its connection state follows _needConnection.
                                _updateGroup = new UpdateReadGroup(_protocolsManager, _deviceBrickInstance);
                                object val = enumerator.MoveNext();
                                // MoveNext returning false means the batch has been read to its
                                // end, so the else branch rewinds it for the next call.
                                if ((bool)val)
                                {
                                    // The release state is checked again before filling and before
                                    // the update step, because it can change in the middle of a
                                    // cycle.
                                    if (!_protocolsManager.IsPrepareToReleaseCommunicationInProgress())
                                    {
                                        _updateGroup.ClearAllParams();
                                        _updateGroup.Fill(enumerator);
                                        if (_needConnection)
                                        {
                                            _updateGroup.Connect();
                                            _needConnection = false;
                                        }

                                        if (!_protocolsManager.IsPrepareToReleaseCommunicationInProgress())
                                        {
                                            var refreshResult = _updateGroup.PerformOnUpdateStep();
                                            if (refreshResult != RefreshResult.Unknown && refreshResult == RefreshResult.WriteFailed)
                                            {
                                                // A failed write forces Connect on the group built
                                                // for the next batch.
                                                _needConnection = true;
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    enumerator.Reset();
                                }
                            }
                        }
                    }
                }

                // Reports whether communication is still usable at the end of the cycle: true only
                // when a manager exists, is not timed out and is not releasing.
                result = new object[] { _protocolsManager != null && !_protocolsManager.IsInTimeout() && !_protocolsManager.IsPrepareToReleaseCommunicationInProgress() };
            }
            catch (Exception ex)
            {
                //Nothing to do
            }
            return result;
        }

        /// <summary>
        /// Runs FaultContextDataService with the Synchronized parameter's id and value only when
        /// that value is YES (current-culture, ignoring case), the service exists and the progress
        /// attribute was found; the progress flag is raised around the call. The request flag is
        /// cleared in every case, so a skipped upload is not retried.
        /// </summary>
        private object[] IsProtocolManagerTimedout()
        {
            if (_synchronizedAttribute != null && _synchronizedAttribute.AsString().Equals("YES", StringComparison.CurrentCultureIgnoreCase) && _deviceBrickInstance.SynchronousServiceExists("FaultContextDataService") && _showFaultDataUploadProgress != null)
            {
                _showFaultDataUploadProgress.ChangeFrom(this, true);
                _deviceBrickInstance?.ExecuteSynchronousDeviceService("FaultContextDataService", new object[] { _synchronizedAttribute.Parent.Id
                          , _synchronizedAttribute.AsString()});
                _showFaultDataUploadProgress.ChangeFrom(this, false);
            }
            _initializeFaultContextDataRequired = false;

            return new object[]
            {
                !_protocolsManager.IsInTimeout()
            };
        }
        //BZ5473981 10s cycle impact for HFAST4 dtm - 09/02/2023 [END]
        #endregion

        /// <summary>
        /// Monitoring values of the parameters to a group of parameter with only 
        /// 30 parameters in the group.
        /// </summary>
        private void MonitoringValues()
        {
            // Rebuilt from scratch on each setup, which also re-arms the first-cycle fault-context
            // upload.
            _enumeratorGroups = new List<IEnumerator<IParameter>>();
            _initializeFaultContextDataRequired = true;
            _showFaultDataUploadProgress = _environmentPm.GetElement("MDL#Environment|CFG#ShowFaultUploadProgress|ATB#ShouldShowFaultUploadProgress") as IAttribute;
            _readFaultContextAttribute = _environmentPm.parameterManagerPort?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ReadFaultContext");
            _synchronizedAttribute = _environmentPm.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value") as IAttribute;
            // Snapshot of the group's parameters at setup time; later changes to the group are not
            // seen until the next BeforeExecute.
            _paramsToAdd = _monitoringGroup.GetParameters().ToList();
            // Pairs each parameter with its position and groups by position divided by 30: index
            // 29 falls in batch 0, index 30 in batch 1.
            var groupedParameters = _paramsToAdd
                //BZ5473981 10s cycle impact for HFAST4 dtm - 09/02/2023
                .Select((param, index) => new { param, index })
                .GroupBy(x => x.index / AllowedParameterLimit)
                .Select(g => g.Select(x => x.param).ToList()).ToList();

            foreach (var groupedParameter in groupedParameters)
            {
                //BZ5473981 10s cycle impact for HFAST4 dtm
                Dictionary<string, IParameter> uniqueGroupedParameters = new Dictionary<string, IParameter>();

                foreach (IParameter parameterConfiguration in groupedParameter)
                {
                    // Duplicate ids inside one batch keep the first parameter; duplicates that
                    // land in different batches are not merged.
                    if (!uniqueGroupedParameters.ContainsKey(parameterConfiguration.Id))
                    {
                        uniqueGroupedParameters.Add(parameterConfiguration.Id, parameterConfiguration);
                    }
                }
                // The dictionary is not touched after this point, so its value enumerator stays
                // usable for MoveNext and Reset across cycles.
                _enumeratorGroups.Add(uniqueGroupedParameters.Values.GetEnumerator());
            }
        }

        /// <summary>
        /// Attached to both PS30 and DP0: a PS30 change qualifies with any value, a DP0 change only
        /// when its value is NOF, ignoring case.
        /// </summary>
        private void UpdateFaultContextData(object sender, IAttribute attribute)
        {
            if (attribute != null && (attribute.Parent.Id.Equals(Ps30, StringComparison.InvariantCultureIgnoreCase) || string.Equals(attribute.AsString(), Nof, StringComparison.InvariantCultureIgnoreCase)))
            {
                //BZ5474616 - Checking if sync service exists or not
                if (_deviceBrickInstance.SynchronousServiceExists("FaultContextDataService"))
                {
                    _showFaultDataUploadProgress?.ChangeFrom(this, true);
                    // The HMIS value from RAM is passed with the changed parameter's id; without
                    // it the service is not run, yet the progress flag is still toggled and
                    // ReadFaultContext still set.
                    var hmisAttribute = _ramConfiguration?.GetParameter(HmisId)?.GetAttribute("Value");
                    if (hmisAttribute != null)
                    {
                        _deviceBrickInstance?.ExecuteSynchronousDeviceService("FaultContextDataService", new object[] { attribute.Parent.Id, hmisAttribute.AsString() });
                    }
                    _showFaultDataUploadProgress?.ChangeFrom(this, false);
                    // Signals that fault context was read after the service call finishes.
                    _readFaultContextAttribute?.ChangeFrom(this, true);
                }
            }
        }

        /// <summary>
        /// Called once per BeforeExecute; EndExecute removes each handler again, so attachments do
        /// not pile up across runs.
        /// </summary>
        private void RegisterForFaultAndAlarmContextParamValueChanged()
        {
            RegisterForPs30Parameter();
            RegisterForDp0Parameter();
            RegisterForAgsParamValueChanged();
        }

        private void RegisterForAgsParamValueChanged()
        {
            _agsValueAttribute = _ramConfiguration?.GetParameter(Ags)?.GetAttribute("Value");
            if (_agsValueAttribute != null)
            {
                _agsValueAttribute.ValueChanged += UpdateAlarm;
            }
        }

        private void RegisterForPs30Parameter()
        {
            _ps30ValueAttribute = _ramConfiguration?.GetParameter(Ps30)?.GetAttribute("Value");
            if (_ps30ValueAttribute != null)
            {
                _ps30ValueAttribute.ValueChanged += UpdateFaultContextData;
            }
        }

        private void RegisterForDp0Parameter()
        {
            _dp0ValueAttribute = _ramConfiguration.GetParameter(Dp0)?.GetAttribute("Value");
            if (_dp0ValueAttribute != null)
            {
                _dp0ValueAttribute.ValueChanged += UpdateFaultContextData;
            }
        }

        /// <summary>
        /// Reads the AGS attribute held in the field rather than the event argument, and needs the
        /// environment's AlarmLabel attribute.
        /// </summary>
        private void UpdateAlarm(object sender, IAttribute attribute)
        {
            var alarmAndFaultSnapshot = _environmentPm?.GetElement(AlarmAndFaultStatusPath) as IConfiguration;
            var alarmLabel = alarmAndFaultSnapshot?.GetAttribute("AlarmLabel");
            if (_agsValueAttribute != null && alarmLabel != null)
            {
                // AGS equal to 0 shows the no-warning text; any other value, including empty,
                // shows the warning text.
                if (string.Equals(_agsValueAttribute.AsString(), "0", StringComparison.InvariantCultureIgnoreCase))
                {
                    var noWarningText = Resources.NoWarning;
                    alarmLabel.ChangeFrom(this, noWarningText);
                }
                else
                {
                    var warningYesText = Resources.WarningYes;
                    alarmLabel.ChangeFrom(this, warningYesText);
                }
            }
        }
    }
}
