/*
 * Polls the drive's monitoring parameters one update step per call and reacts to changes of fault
 * and alarm parameters. BeforeExecute must run first: it resolves the environment extra-data
 * model, the DeviceParameters model with its RAM configuration and monitoring group, and attaches
 * value-change handlers to PS30, DP0 and AGS. It also prepares an enumerator over the group's
 * distinct parameters. Each DoExecute call then either performs the one-time initial fault-context
 * read, or advances the enumerator and refreshes parameters through a shared UpdateReadGroup.
 * EndExecute disconnects the group and detaches the handlers.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using ATS48PlusServicesCommon;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using KernelInterfaces.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using Ats48PlusParameterManager;
using Ats48PlusProtocolServices.Properties;

namespace Ats48PlusProtocolServices.Connect
{
    public class MonitorParametersDriveService : SynchronousService
    {
        /// <summary>
        /// Held for the whole polling step, so the enumerator and update group are not used by two
        /// DoExecute calls at once.
        /// </summary>
        private readonly object _lockObj = new object();
        private bool _needDisconnection;
        /// <summary>
        /// True when the update group must connect before its next read. BeforeExecute sets it, a
        /// failed refresh sets it again, and it is cleared once Connect has been called.
        /// </summary>
        private bool _needConnection;
        private UpdateGroup _updateGroup;
        private IList<IParameter> _paramsToAdd;
        /// <summary>
        /// Cursor over the distinct monitoring parameters. It is null until BeforeExecute finds
        /// both the environment model and the monitoring group, and again after EndExecute.
        /// </summary>
        private IEnumerator<IParameter> _enumerator;
        private ParametersManagerBrick _environmentPm;
        private IAttribute _agsValueAttribute;
        private IModel _deviceParameterModel;
        private IConfiguration _ramConfiguration;
        private AtlasParametersManagerPort _ats48PlusParameterManagerPort;
        private IGroup _monitoringGroup;
        private readonly IDeviceBrick _deviceBrickInstance;
        private readonly IProtocolsManagerPort _protocolsManager;
        private IAttribute _showFaultDataUploadProgress;
        private IAttribute _readFaultContextAttribute;
        private IAttribute _ps30ValueAttribute;
        private IAttribute _dp0ValueAttribute;
        private IAttribute _synchronizedAttribute;
        /// <summary>
        /// Set by BeforeExecute, so the first DoExecute call performs only the initial
        /// fault-context read.
        /// </summary>
        private bool _initializeFaultContextDataRequired;

        /// <summary>
        /// Path of alarm and fault status element which keeps latest alarm and fault data 
        /// </summary>
        private const string AlarmAndFaultStatusPath = "MDL#ExtraDataPM|CFG#AlarmAndFaultStatus";
        private const string MonitoringGroup = "MonitoringParameterList";
        private const string Nof = "NOF";
        private const string Ps30 = "PS30";
        private const string Dp0 = "DP0";
        private const string Ags = "AGS";
        private const string ServiceId = "MonitoringDriveService";

        public MonitorParametersDriveService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrickInstance = serviceOwner;
            _protocolsManager = _deviceBrickInstance?.ProtocolsManager;
        }

        public override bool BeforeExecute()
        {
            // Every lookup here is null-propagated, so a missing model or configuration leaves the
            // later fields null instead of throwing.
            _environmentPm = _deviceBrickInstance?.Kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(_deviceBrickInstance.Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
            _ats48PlusParameterManagerPort = _deviceBrickInstance?.ParametersManager as AtlasParametersManagerPort;
            _deviceParameterModel = _ats48PlusParameterManagerPort?.GetModel("DeviceParameters");

            _ramConfiguration = _deviceParameterModel?.GetConfiguration("RAM");

            _monitoringGroup = _deviceParameterModel?.GetGroup(MonitoringGroup);

            // This needs _ramConfiguration from the lines above. It also runs before the null
            // check below, so the handlers are attached even when no parameters will be polled.
            RegisterForFaultAndAlarmContextParamValueChanged();

            // Forces a Connect on the first polling step, including when a group kept from an
            // earlier execution was disconnected by EndExecute.
            _needConnection = true;

            if (_environmentPm != null && _monitoringGroup != null)
            {
                _initializeFaultContextDataRequired = true;
                // Keying by parameter Id drops duplicates and keeps the first; for example, a
                // group listing A, B, A is polled as A, B.
                var distinctParams = new Dictionary<string, IParameter>();
                _showFaultDataUploadProgress = _environmentPm.GetElement("MDL#Environment|CFG#ShowFaultUploadProgress|ATB#ShouldShowFaultUploadProgress") as IAttribute;
                _readFaultContextAttribute = _environmentPm.parameterManagerPort?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ReadFaultContext");
                _synchronizedAttribute = _environmentPm.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value") as IAttribute;
                _paramsToAdd = _monitoringGroup.GetParameters();
                foreach (var parameter in _paramsToAdd)
                {
                    if (!distinctParams.ContainsKey(parameter.Id))
                    {
                        distinctParams.Add(parameter.Id, parameter);
                    }
                }
                // The enumerator stays null when the environment model or the group is missing;
                // DoExecute then polls nothing.
                _enumerator = distinctParams.Values.GetEnumerator();
            }

            return true;
        }

        protected override object[] DoExecute(params object[] arguments)
        {
            // All work is skipped while the protocols manager is in timeout or preparing to
            // release the communication.
            if (!_protocolsManager.IsInTimeout() && !_protocolsManager.IsPrepareToReleaseCommunicationInProgress() && !_protocolsManager.IsPrepareToReleaseCommunicationInProgress())
            {
                lock (_lockObj)
                {
                    //initialize once fault context data required otherwise in other condition alarm and fault data will be updated
                    if (_initializeFaultContextDataRequired)
                    {
                        // Runs only when Synchronized reads "YES" and both the service and the
                        // progress attribute exist. It passes the Id of the attribute's parent and
                        // the value "YES", and raises the progress flag around the call.
                        if (_synchronizedAttribute != null && _synchronizedAttribute.AsString() == "YES" && _deviceBrickInstance.SynchronousServiceExists("FaultContextDataService") && _showFaultDataUploadProgress != null)
                        {
                            _showFaultDataUploadProgress.ChangeFrom(this, true, true);
                            _deviceBrickInstance?.ExecuteSynchronousDeviceService("FaultContextDataService", ((IAttribute)_synchronizedAttribute).Parent.Id, ((IAttribute)_synchronizedAttribute).AsString());
                            _showFaultDataUploadProgress.ChangeFrom(this, false, true);
                        }
                        // Cleared whether or not the read ran, so this branch executes once per
                        // BeforeExecute and that call polls no parameters.
                        _initializeFaultContextDataRequired = false;
                        return new object[] { !_protocolsManager.IsInTimeout() };
                    }

                    if (_updateGroup == null)
                    {
                        // Created once, then reused across steps and across later executions.
                        _updateGroup = new UpdateReadGroup(_protocolsManager, _deviceBrickInstance);
                    }

                    // We must update all parameters at least once, so do not verify the execution result.

                    if (_enumerator != null && _enumerator.MoveNext())
                    {
                        // The release state is checked again before filling and again before
                        // reading, since it can change during the step. When it is set, this step
                        // reads nothing and returns false.
                        if (_protocolsManager.IsPrepareToReleaseCommunicationInProgress())
                        {
                            return new object[] { !_protocolsManager.IsInTimeout() && !_protocolsManager.IsPrepareToReleaseCommunicationInProgress() };
                        }

                        // On every step the group is emptied and refilled from the enumerator's
                        // current position.
                        _updateGroup.ClearAllParams();
                        _updateGroup.Fill(_enumerator);

                        if (_needConnection)
                        {
                            _updateGroup.Connect();
                            _needConnection = false;
                        }
                        if (_protocolsManager.IsPrepareToReleaseCommunicationInProgress())
                        {
                            return new object[] { !_protocolsManager.IsInTimeout() && !_protocolsManager.IsPrepareToReleaseCommunicationInProgress() };
                        }
                        RefreshResult result = _updateGroup.PerformOnUpdateStep();

                        // Only a failed refresh changes state, forcing a reconnect on the next
                        // step. Success and interruption let the next call advance as usual.
                        switch (result)
                        {

                            case RefreshResult.Success:
                                break;
                            case RefreshResult.Failed:
                                _needConnection = true;
                                break;
                            case RefreshResult.Interrupted:
                            default:
                                break;
                        }

                    }
                    else
                    {
                        // Reached when the enumerator is null or exhausted. After Reset the next
                        // call starts again from the first parameter, so the list is polled in a
                        // continuous cycle with one step between rounds that reads nothing.
                        _enumerator?.Reset();
                    }
                }
            }
            // True only while the link is neither in timeout nor preparing to release.
            return new object[] { !_protocolsManager.IsInTimeout() && !_protocolsManager.IsPrepareToReleaseCommunicationInProgress() };
        }

        public override void EndExecute()
        {
            // The group object is kept for a later execution; only its parameters and connection
            // are dropped.
            if (_updateGroup != null)
            {
                _updateGroup.ClearAllParams();
                _updateGroup.Disconnect();
            }

            if (_needDisconnection)
            {
                _needDisconnection = false;
            }

            // Without the enumerator, polling stops until BeforeExecute runs again.
            _paramsToAdd = null;
            _enumerator = null;
            // Detaches the handlers attached in BeforeExecute. Without this, each later
            // BeforeExecute would add another subscription, and a single change would run the
            // handler more than once.
            if (_agsValueAttribute != null)
            {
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
        /// <summary>
        /// Method to update fault context data , method will called when ps30 parameters or dp0 parameter value changed and value is nof
        /// </summary>
        private void UpdateFaultContextData(object sender, IAttribute attribute)
        {
            // Reacts to any PS30 change, but to a DP0 change only when the new value is "NOF"; for
            // example, DP0 changing to any other value does nothing.
            if (attribute != null)
            {
                if (((IAttribute)attribute).Parent.Id == Ps30 || attribute.AsString() == Nof)
                {
                    if (_deviceBrickInstance.SynchronousServiceExists("FaultContextDataService"))
                    {
                        //indicating progress bar while reading fault context data started 
                        _showFaultDataUploadProgress?.ChangeFrom(this, true, true);

                        // get the HMIS_Value parameter from RAM configuration path
                        var attributeHmis = _ramConfiguration?.GetParameter("HMIS")?.GetAttribute("Value");
                        // The service receives the changed parameter's Id and the current HMIS
                        // value as a string.
                        if (attributeHmis != null)
                        {
                            _deviceBrickInstance?.ExecuteSynchronousDeviceService("FaultContextDataService", ((IAttribute)attribute).Parent.Id, attributeHmis.AsString());
                        }

                        //indicating progress bar while reading fault context sata stopped
                        _showFaultDataUploadProgress?.ChangeFrom(this, false, true);
                        // ReadFaultContext is set true after each attempt that reaches here,
                        // including when HMIS was missing and no read ran.
                        _readFaultContextAttribute?.ChangeFrom(this, true, true);
                    }
                }
            }
        }

        /// <summary>
        /// register for parameter value change for fault and alarm parameters.
        /// </summary>
        private void RegisterForFaultAndAlarmContextParamValueChanged()
        {
            // All three lookups use _ramConfiguration, so this must run after BeforeExecute has
            // resolved it. A missing parameter simply leaves that handler unattached.
            RegisterForPs30Parameter();
            RegisterForDp0Parameter();
            RegisterForAgsParamValueChanged();
        }

        /// <summary>
        /// method to register for value change for AGS parameter, once value is changed through this event alarm state will be retrieved
        /// </summary>
        private void RegisterForAgsParamValueChanged()
        {
            _agsValueAttribute = _ramConfiguration?.GetParameter(Ags)?.GetAttribute("Value");
            if (_agsValueAttribute != null)
            {
                _agsValueAttribute.ValueChanged += UpdateAlarm;
            }
        }

        /// <summary>
        /// method to register for value change for ps30 parameter, once value is changed through this event,if value is nof fault context data 
        /// will be retrieved.
        /// </summary>
        private void RegisterForPs30Parameter()
        {
            // The same UpdateFaultContextData handler serves PS30 and DP0 and tells them apart by
            // the parameter Id.
            _ps30ValueAttribute = _ramConfiguration?.GetParameter(Ps30)?.GetAttribute("Value");
            if (_ps30ValueAttribute != null)
            {
                _ps30ValueAttribute.ValueChanged += UpdateFaultContextData;
            }
        }

        /// <summary>
        /// method to register for value change for dp0 parameter, once value is changed through this event,if value is nof fault context data 
        /// will be retrieved.
        /// </summary>
        private void RegisterForDp0Parameter()
        {
            _dp0ValueAttribute = _ramConfiguration?.GetParameter(Dp0)?.GetAttribute("Value");
            if (_dp0ValueAttribute != null)
            {
                _dp0ValueAttribute.ValueChanged += UpdateFaultContextData;
            }
        }

        /// <summary>
        ///  Method to update alarm status when ags parameter value changed once via value changed event of ags attribute
        /// </summary>
        private void UpdateAlarm(object sender, IAttribute attribute)
        {
            // Does nothing when the AlarmAndFaultStatus configuration is missing. The label shows
            // NoWarning only when AGS reads exactly "0"; any other value, for example "3", shows
            // WarningYes.
            var alarmAndFaultStatusElement = _environmentPm?.GetElement(AlarmAndFaultStatusPath) as IConfiguration;
            if (alarmAndFaultStatusElement != null)
            {
                var alarmLabel = alarmAndFaultStatusElement.GetAttribute("AlarmLabel");
                if (_agsValueAttribute?.AsString() == "0")
                {
                    var noAlarm = Resource.NoWarning;
                    if (alarmLabel != null)
                    {
                        alarmLabel.ChangeFrom(this, noAlarm, true);
                    }
                }
                else
                {
                    var alarmDetected = Resource.WarningYes;
                    if (alarmLabel != null)
                    {
                        alarmLabel.ChangeFrom(this, alarmDetected, true);
                    }
                }
            }
        }
    }
}
