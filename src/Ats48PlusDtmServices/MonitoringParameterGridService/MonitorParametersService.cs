using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.ProtMgr.Architecture;
using System;
using System.Collections.Generic;

namespace Ats48PlusDtmServices.MonitoringParameterGridService
{
    /// <summary>
    /// The monitor parameters service periodically reads the parameters of the selected monitoring group
    /// and notifies the monitoring grid that they were refreshed.
    /// </summary>
    public class MonitorParametersService : AsynchronousServiceLoop
    {
        private const string ServiceId = "MonitorParametersService";
        private const string MonitoringParamsRefreshedPath = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#MoniteredParamRefereshed";
        private const string LastSelectedMonitoringGrpPath = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#LastSelectedMoniteringParamGroup";

        private IAttribute _monitoringParamRefreshedAtb;
        private IAttribute _lastSelectedMonitoringGrpAtb;
        private Dictionary<string, IParameter> _monitoringParameterDict;
        private readonly IModel _deviceModel;
        private IGroup _paramGrpToMonitor;
        private ATS48PlusServicesCommon.UpdateGroup _updateGroup;
        private bool _needConnection;
        private readonly Object _mutex;
        private bool _needDisconnection;
        private readonly IProtocolsManagerPort _protocolsManager;
        private IEnumerator<IParameter> _operateEnumerator;

        private readonly RENLAVO.SysDev.Architecture.IDeviceBrick _deviceBrick;
        private ParametersManager.Architecture.ParametersManagerBrick _environmentPm;

        public MonitorParametersService(RENLAVO.SysDev.Architecture.IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;

            _deviceModel = _deviceBrick.ParametersManager?.GetModel("DeviceParameters");
            _protocolsManager = _deviceBrick.ProtocolsManager;
            _mutex = new Object();
        }

        /// <summary>
        /// Performs the specific treatment of the service at the beginning of the service loop.
        /// It subscribes to the changes of the selected monitoring group and loads the parameters to monitor.
        /// </summary>
        /// <param name="arguments">List of parameters of loop service.</param>
        public override bool BeforeRun(params object[] arguments)
        {
            try
            {
                _needConnection = true;

                // The environment model is looked up before the group subscription, since
                // LastSelectedMonitoringGrp reads from it.
                _environmentPm = kernel.ElementsProvider.GetElement<ParametersManager.Architecture.ParametersManagerBrick>("ATS48Plus#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");

                if (LastSelectedMonitoringGrp != null)
                {
                    LastSelectedMonitoringGrp.ValueChanged += LastSelectedMonitoringGrp_ValueChanged;
                }

                LoadMonitoringParameters();
            }
            catch (Exception)
            {
            }
            // Reports success even when setup threw, so the loop starts and DoOneStep handles an
            // unloaded state.
            return true;
        }

        /// <summary>
        /// Performs the specific treatment of the service.
        /// This is the loop launched in parallel after the EndInitialize has been completed and while the service is not terminated (OnTerminate canned
        /// on exit). This service loops on the monitored parameters, updates them, and updates the monitoring trend screen.
        /// </summary>
        protected override void DoOneStep()
        {
            try
            {
                // Shared with the group-changed handler, which replaces the enumerator; without
                // the lock the enumerator could be swapped mid-step.
                lock (_mutex)
                {
                    if (ParamGrpToMonitor != null)
                    {
                        if (_updateGroup == null)
                        {
                            _updateGroup = new ATS48PlusServicesCommon.UpdateReadGroup(_protocolsManager, _deviceBrick);
                        }
                        else
                        {
                            // Cleared again before Fill below, so no stale parameters survive a
                            // step.
                            _updateGroup.ClearAllParams();
                        }

                        if (_monitoringParameterDict != null)
                        {
                            // One parameter is read per step; when the end is reached the
                            // enumerator is reset and that step reads nothing.
                            if (_operateEnumerator.MoveNext())
                            {
                                _updateGroup.ClearAllParams();
                                _updateGroup.Fill(_operateEnumerator);

                                if (_needConnection)
                                {
                                    _updateGroup.Connect();
                                    _needConnection = false;
                                }

                                var result = _updateGroup.PerformOnUpdateStep();

                                if (result != ATS48PlusServicesCommon.RefreshResult.Ok)
                                {
                                    if (result == ATS48PlusServicesCommon.RefreshResult.TimeOut)
                                    {
                                        // A timeout forces a new connection on the next read;
                                        // other failures keep the current connection.
                                        _needConnection = true;
                                    }
                                }
                            }
                            else
                            {
                                // A dictionary enumerator's Reset throws if the dictionary changed
                                // since it was created; the catch below then swallows it.
                                _operateEnumerator.Reset();
                            }
                        }

                        // Set on every step with a group, even when nothing was read, so the grid
                        // is notified each cycle.
                        MonitoringParamRefreshed?.ChangeFrom(this, true);
                    }
                }
            }
            catch (Exception)
            {

            }
        }

        private IGroup ParamGrpToMonitor
        {
            get
            {
                // Re-resolved on every access, so the group follows the latest selection; when the
                // device model or attribute is missing the last group found is kept.
                if (_deviceModel != null)
                {
                    if (LastSelectedMonitoringGrp != null)
                    {
                        var groupName = LastSelectedMonitoringGrp.AsString();
                        _paramGrpToMonitor = _deviceModel.GetGroup(groupName);
                    }
                }
                return _paramGrpToMonitor;
            }
        }


        /// <summary>
        /// Performs the specific treatment of the service at the end of the service loop.
        /// </summary>
        /// <param name="interupted">Service interupted.</param>
        /// <param name="arguments">List of parameters of loop service.</param>
        /// <returns>
        /// The number of returned parameter depends of specific service.
        /// [0] : return always true.
        /// </returns>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            // Unsubscribes first so a group change during shutdown cannot reload parameters after
            // the enumerator is dropped.
            try
            {
                if (LastSelectedMonitoringGrp != null)
                {
                    LastSelectedMonitoringGrp.ValueChanged -= LastSelectedMonitoringGrp_ValueChanged;
                }

                if (_updateGroup != null)
                {
                    _updateGroup.ClearAllParams();
                    _updateGroup.Disconnect();
                    _operateEnumerator = null;
                }

                if (_needDisconnection)
                {
                    _needDisconnection = false;
                }
            }
            catch (Exception)
            {
                // ignored
            }
            return new object[] { };
        }


        /// <summary>
        /// Loads the parameters of the selected monitoring group.
        /// </summary>
        private void LoadMonitoringParameters()
        {
            if (_monitoringParameterDict == null)
            {
                _monitoringParameterDict = new Dictionary<string, IParameter>();
            }

            _operateEnumerator = null;
            // Rebuilt from scratch each time, so parameters of a previously selected group are
            // dropped.
            _monitoringParameterDict.Clear();
            LoadMonitoredParameters(ParamGrpToMonitor);

            if (_monitoringParameterDict != null)
            {
                _operateEnumerator = _monitoringParameterDict.Values.GetEnumerator();
            }
        }

        /// <summary>
        /// The last selected monitoring grp.
        /// </summary>
        private IAttribute LastSelectedMonitoringGrp
        {
            get
            {
                // Re-read on each access while a domain is set; without one the cached attribute,
                // possibly null, is returned.
                if (kernel?.DomainId != null)
                {
                    _lastSelectedMonitoringGrpAtb = _environmentPm?.GetElement(LastSelectedMonitoringGrpPath)  as IAttribute;
                }
                return _lastSelectedMonitoringGrpAtb;
            }
        }

        /// <summary>
        /// The monitoring param refreshed.
        /// </summary>
        private IAttribute MonitoringParamRefreshed
        {
            get
            {
                // Cached after the first successful lookup, unlike the group attribute, which is
                // re-read each time.
                if (_monitoringParamRefreshedAtb == null)
                {
                    if (kernel?.DomainId != null)
                    {
                        _monitoringParamRefreshedAtb = _environmentPm.GetElement(MonitoringParamsRefreshedPath) as IAttribute;
                    }
                }
                return _monitoringParamRefreshedAtb;
            }
        }

        /// <summary>
        /// This method loads all the parameters, recursively, those are to be monitored into the _monitoringParameterDict.
        /// </summary>
        /// <param name="group">The group.</param>
        private void LoadMonitoredParameters(IGroup group)
        {
            if (group != null)
            {
                // Parameters of the group itself are taken in both branches; subgroups are added
                // recursively after them.
                if (group.GetSubgroups().Count > 0)
                {
                    foreach (var parameter in group.GetParameters())
                    {
                        // A parameter shared between groups is kept once, under the first group
                        // that added it.
                        if (!_monitoringParameterDict.ContainsKey(parameter.Id))
                        {
                            _monitoringParameterDict.Add(parameter.Id, parameter);
                        }
                    }
                    foreach (var subGroup in group.GetSubgroups())
                    {
                        LoadMonitoredParameters(subGroup);
                    }
                }
                else
                {
                    foreach (var parameter in group.GetParameters())
                    {
                        if (!_monitoringParameterDict.ContainsKey(parameter.Id))
                        {
                            _monitoringParameterDict.Add(parameter.Id, parameter);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The last selected monitoring grp value_ changed.
        /// </summary>
        private void LastSelectedMonitoringGrp_ValueChanged(object sender, IAttribute attribute)
        {
            lock (_mutex)
            {
                LoadMonitoringParameters();
            }
        }
    }
}
