/*
 * Polls the device's monitoring parameters step by step and reacts to fault and alarm parameters.
 * BeforeExecute resolves the environment parameter model, the device model's RAM configuration and
 * the MonitoringParameterList group. It subscribes to value changes of the PS30, DP0 and AGS RAM
 * parameters and builds an enumerator over the group's distinct parameters. Each DoExecute call,
 * under a lock, advances that enumerator and reads through an UpdateReadGroup, starting over once
 * the list is exhausted. EndExecute clears the read group, drops the enumerator and removes the
 * handlers, so BeforeExecute must run first and EndExecute last.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using CommonDtmServices.Update;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using AtsOptimumParameterManager;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using AtsOptimumProtocolServices.Properties;

namespace AtsOptimumProtocolServices.Connect
{
  public class MonitorParametersDriveService : SynchronousService
  {
    #region Public methods

    public MonitorParametersDriveService(IDeviceBrick serviceOwner)
      : base(ServiceId, serviceOwner)
    {
      _deviceBrickInstance = serviceOwner;
      _protocolsManager = _deviceBrickInstance?.ProtocolsManager;
    }

    /// <summary>
    /// Returns true once the device exists, even when the models, configuration or group are
    /// missing. Only a null device or an exception returns false.
    /// </summary>
    public override bool BeforeExecute()
    {
      bool returnValue = false;
      try
      {
        if (_deviceBrickInstance != null)
        {
          // A missing kernel or elements provider short-circuits the whole chain, including the
          // path argument, and leaves the environment model null.
          _environmentPm = _deviceBrickInstance.Kernel?.ElementsProvider?.GetElement<ParametersManagerBrick>(_deviceBrickInstance.Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
          _atsOptimumParameterManagerPort = _deviceBrickInstance.ParametersManager as AtlasParametersManagerPort;
          _deviceParameterModel = _atsOptimumParameterManagerPort?.GetModel("DeviceParameters");
          if (_deviceParameterModel != null)
          {
            _ramConfiguration = _deviceParameterModel.GetConfiguration("RAM");
            _monitoringGroup = _deviceParameterModel.GetGroup(MonitoringGroup);
          }

          RegisterForFaultAndAlarmContextParamValueChanged();
          // This flag makes the first read step connect the update group, including after a
          // previous run's EndExecute disconnected it.
          _needConnection = true;
          if (_environmentPm != null)
          { 
            if (_monitoringGroup != null)
            {
              // Without the environment model or monitoring group, _enumerator stays null and
              // DoExecute polls nothing.
              MonitoringValues();
            }
          }

          returnValue = true;
        }
      }
      catch(Exception)
      {
      }

      return returnValue;
    }

    public override void EndExecute()
    {
      try
      {
        // The group object itself is kept for the next run. It is only cleared and disconnected
        // here, and the next BeforeExecute sets _needConnection so it reconnects.
        if (_updateGroup != null)
        {
          _updateGroup.ClearAllParams();
          _updateGroup.Disconnect();
        }

        if (_needDisconnection)
        {
          _needDisconnection = false;
        }

        // release all work members to avoid memleaks in client app
        _paramsToAdd = null;
        _enumerator = null;

        // The handlers are removed so value changes no longer reach this service once the run has
        // ended.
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
      catch (Exception)
      {
      }
    }

    protected override object[] DoExecute(params object[] arguments)
    {
      object[] returnValue = new object[] { };

      try
      {
        // No read is attempted while the protocols manager is in timeout or preparing to release
        // communication. The release check is repeated before filling and before the update step,
        // so a release that starts in between stops the remaining work.
        if ((_protocolsManager != null) && !_protocolsManager.IsInTimeout() && !_protocolsManager.IsPrepareToReleaseCommunicationInProgress())
        {
          // The lock keeps concurrent steps from sharing the enumerator and the read group at the
          // same time.
          lock (_lockObj)
          {
            // This runs once per BeforeExecute: MonitoringValues sets the flag and
            // IsProtocolManagerTimedout clears it.
            if (_initializeFaultContextDataRequired)
            {
              IsProtocolManagerTimedout();
            }
            
            if (_updateGroup == null)
            {
              // The group is created lazily on the first step and kept across runs.
              _updateGroup = new UpdateReadGroup(_protocolsManager, _deviceBrickInstance);
            }

            // Once MoveNext returns false, that call only resets the enumerator and reads nothing.
            // The next call starts again from the first parameter.
            if (_enumerator != null && _enumerator.MoveNext())
            {
              if (!_protocolsManager.IsPrepareToReleaseCommunicationInProgress())
              {
                _updateGroup.ClearAllParams();
                // Fill receives the enumerator itself, already positioned on the next parameter,
                // after the previous step's parameters were cleared.
                _updateGroup.Fill(_enumerator);
                if (_needConnection)
                {
                  _updateGroup.Connect();
                  _needConnection = false;
                }

                if (!_protocolsManager.IsPrepareToReleaseCommunicationInProgress())
                {
                  RefreshResult res = _updateGroup.PerformOnUpdateStep();
                  // Only a Disconnect result triggers a reconnect on the next step; other non-OK
                  // results are ignored.
                  if (res != RefreshResult.ResultOk)
                  {
                    if (res == RefreshResult.Disconnect)
                    {
                      _needConnection = true;
                    }
                  }
                }
              }
            }
            else
            {
              _enumerator?.Reset();
            }
          }
        }
        // The returned flag reflects the communication state at the end of the step, not whether a
        // parameter was read. An exception leaves the empty array.
        returnValue = new object[] { (_protocolsManager != null) && !_protocolsManager.IsInTimeout() && !_protocolsManager.IsPrepareToReleaseCommunicationInProgress() };
      }
      catch (Exception)
      {
      }
      
      return returnValue;
    }
    #endregion

    #region Private methods

    private object[] IsProtocolManagerTimedout()
    {
      // The fault context service runs only when the Synchronized attribute reads "YES" and the
      // service exists. It receives the attribute's parent id and that string, and the upload
      // progress attribute is true while it runs.
      if (_synchronizedAttribute != null && _synchronizedAttribute.AsString() == "YES")
      {
        if (_deviceBrickInstance.SynchronousServiceExists("FaultContextDataService") && _showFaultDataUploadProgress != null)
        {
          _showFaultDataUploadProgress.ChangeFrom(this, true, true);
          _deviceBrickInstance?.ExecuteSynchronousDeviceService("FaultContextDataService", new object[] { _synchronizedAttribute.Parent.Id, _synchronizedAttribute.AsString() });
          _showFaultDataUploadProgress.ChangeFrom(this, false, true);
        }
      }

      // The flag is cleared unconditionally, so the check happens once per run even when nothing
      // was uploaded.
      _initializeFaultContextDataRequired = false;

      return new object[] { !_protocolsManager.IsInTimeout() };
    }

    private void MonitoringValues()
    {
      // Setting the flag here makes the first DoExecute step perform the synchronized fault
      // context check.
      _initializeFaultContextDataRequired = true;
      Dictionary<string, IParameter> listOfParams = new Dictionary<string, IParameter>();
      _showFaultDataUploadProgress = _environmentPm.GetElement("MDL#Environment|CFG#ShowFaultUploadProgress|ATB#ShouldShowFaultUploadProgress") as IAttribute;
      _readFaultContextAttribute = _environmentPm.parameterManagerPort?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ReadFaultContext");
      _synchronizedAttribute = _environmentPm.GetElement("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value") as IAttribute;
      _paramsToAdd = _monitoringGroup.GetParameters();
      // A duplicate id keeps its first parameter, so each id is polled once per cycle through the
      // enumerator.
      foreach (IParameter parameter in _paramsToAdd)
      {
        if (!listOfParams.ContainsKey(parameter.Id))
        {
          listOfParams.Add(parameter.Id, parameter);
        }
      }

      _enumerator = listOfParams.Values.GetEnumerator();
    }

    /// <summary>
    /// Handler for the PS30 and DP0 value attributes. An attribute whose parent id is PS30 always
    /// qualifies; any other attribute qualifies only when its value is NOF.
    /// </summary>
    private void UpdateFaultContextData(object sender, IAttribute attribute)
    {
      if (attribute != null)
      {
        if (attribute.Parent.Id == Ps30 || attribute.AsString() == Nof)
        {
          if (_deviceBrickInstance.SynchronousServiceExists("FaultContextDataService"))
          {
            _showFaultDataUploadProgress?.ChangeFrom(this, true, true);
            // The service receives the parent id and the RAM HMIS value. Without HMIS the call is
            // skipped, but the progress toggle and the ReadFaultContext flag are still set.
            IExtendedAttribute hmisParam = _ramConfiguration?.GetParameter("HMIS")?.GetAttribute("Value");
            if (hmisParam != null)
            {
              _deviceBrickInstance?.ExecuteSynchronousDeviceService("FaultContextDataService", new object[] { attribute.Parent.Id, hmisParam.AsString() });
            }
            _showFaultDataUploadProgress?.ChangeFrom(this, false, true);
            _readFaultContextAttribute?.ChangeFrom(this, true, true);
          }
        }
      }
    }

    /// <summary>
    /// Called from BeforeExecute after _ramConfiguration is resolved. Each subscription is skipped
    /// when its parameter or Value attribute is missing.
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
    /// Handler for AGS value changes. The value "0" sets the AlarmAndFaultStatus AlarmLabel to the
    /// NoWarning resource, and any other value sets it to WarningYes.
    /// </summary>
    private void UpdateAlarm(object sender, IAttribute attribute)
    {
      var alarmContext = _environmentPm?.GetElement(AlarmAndFaultStatusPath) as IConfiguration;
      if (alarmContext != null)
      {
        IAttribute alarmLabel = alarmContext.GetAttribute("AlarmLabel");
        if (_agsValueAttribute != null && alarmLabel != null)
        {
          if (_agsValueAttribute.AsString() == "0")
          {
            string noWarning = Resources.NoWarning;
            alarmLabel.ChangeFrom(this, noWarning);
            return;
          }

          string warningYes = Resources.WarningYes;
          alarmLabel.ChangeFrom(this, warningYes);
        }
      }
    }
    #endregion

    #region Private attributes
    private bool _needDisconnection;
    private bool _needConnection;
    private bool _initializeFaultContextDataRequired;

    /// <summary>
    /// Holds the UpdateReadGroup created in DoExecute; it is reused across runs.
    /// </summary>
    private UpdateGroup _updateGroup;
    private IList<IParameter> _paramsToAdd;
    /// <summary>
    /// Null until MonitoringValues runs and again after EndExecute. While it is null, DoExecute
    /// reads nothing.
    /// </summary>
    private IEnumerator<IParameter> _enumerator;
    private readonly IDeviceBrick _deviceBrickInstance;
    private ParametersManagerBrick _environmentPm;
    private readonly IProtocolsManagerPort _protocolsManager;
    private IModel _deviceParameterModel;
    private IConfiguration _ramConfiguration;
    private AtlasParametersManagerPort _atsOptimumParameterManagerPort;
    private IGroup _monitoringGroup;
    private readonly object _lockObj = new object();
    private IAttribute _agsValueAttribute;
    private IAttribute _showFaultDataUploadProgress;
    private IAttribute _readFaultContextAttribute;
    private IAttribute _ps30ValueAttribute;
    private IAttribute _dp0ValueAttribute;
    private IAttribute _synchronizedAttribute;

    private const string AlarmAndFaultStatusPath = "MDL#ExtraDataPM|CFG#AlarmAndFaultStatus";
    private const string MonitoringGroup = "MonitoringParameterList";
    private const string Nof = "NOF";
    private const string Ps30 = "PS30";
    private const string Dp0 = "DP0";
    private const string Ags = "AGS";
    private const string ServiceId = "MonitoringDriveService";
    #endregion
  }
}
