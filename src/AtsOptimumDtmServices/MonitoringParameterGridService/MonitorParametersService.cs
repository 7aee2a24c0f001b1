/*
 * Keeps refreshing the parameters of the group selected for the monitoring grid. BeforeRun finds
 * the environment parameter model, subscribes to the selected-group attribute, and builds a
 * dictionary of that group's parameters with an enumerator over it. Each DoOneStep advances the
 * enumerator once, reads through an UpdateReadGroup, then sets the refreshed attribute. A change
 * of selected group rebuilds the dictionary and enumerator under _mutex, the same lock DoOneStep
 * holds, so the two never interleave. AfterRun unsubscribes and disconnects the read group.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using CommonDtmServices.Update;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace AtsOptimumDtmServices.MonitoringParameterGridService
{
    public class MonitorParametersService : AsynchronousServiceLoop
    {
        private const string ServiceId = "MonitorParametersService";
        /// <summary>
        /// Environment attribute set true after each step that had a group to monitor.
        /// </summary>
        private const string MonitoringParamsRefreshedPath = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#MoniteredParamRefereshed";
        /// <summary>
        /// Environment attribute whose string value names the device model group to monitor.
        /// </summary>
        private const string LastSelectedMonitoringGrpPath = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#LastSelectedMoniteringParamGroup";
        private IAttribute _monitoringParamRefreshedAtb;
        private IAttribute _lastSelectedMonitoringGrpAtb;
        /// <summary>
        /// Parameters to refresh, keyed by Id; the first parameter seen with a given Id is kept.
        /// </summary>
        private Dictionary<string, IParameter> _monitoringParameterDict;
        private readonly IModel _deviceModel;
        private IGroup _paramGrpToMonitor;
        private UpdateGroup _updateGroup;
        /// <summary>
        /// True until the read group connects, and set again when a refresh fails so that the next
        /// step reconnects.
        /// </summary>
        private bool _needConnection;
        private readonly object _mutex;
        private bool _needDisconnection;
        private readonly IProtocolsManagerPort _protocolsManager;
        private readonly IDeviceBrick _deviceBrick;
        /// <summary>
        /// Walks the dictionary values, one per step. Replaced whenever the dictionary is rebuilt
        /// and cleared in AfterRun.
        /// </summary>
        private IEnumerator<IParameter> _operateEnumerator;
        private ParametersManagerBrick _environmentPm;

        public MonitorParametersService(IDeviceBrick serviceOwner) : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
            _deviceModel = _deviceBrick.ParametersManager?.GetModel("DeviceParameters");
            _protocolsManager = _deviceBrick.ProtocolsManager;
            _mutex = new object();
        }

        public override bool BeforeRun(params object[] arguments)
        {
            try
            {
                _needConnection = true;
                // arguments[0] and arguments[1] are joined with '#' to form the element id.
                // Missing arguments throw, the exception is swallowed, and BeforeRun still returns
                // true.
                _environmentPm =
                    this.kernel.ElementsProvider.GetElement<ParametersManagerBrick>(
                        $"{arguments[0]}#{arguments[1]}");
                LastSelectedMonitoringGrp?.NotifyFrom(this, LastSelectedMonitoringGrp.AsString());
                if (LastSelectedMonitoringGrp != null)
                {
                    // Subscribed here and removed in AfterRun, so selection changes rebuild the
                    // list only while the loop runs.
                    LastSelectedMonitoringGrp.ValueChanged += LastSelectedMonitoringGrp_ValueChanged;
                }

                LoadMonitoringParameters();
            }
            catch (Exception)
            {
                // ignored
            }

            return true;
        }

        protected override void DoOneStep()
        {
            try
            {
                lock (_mutex)
                {
                    // Each access re-reads the selected group name and looks the group up again.
                    // With no group, nothing is read and the refreshed flag is not set.
                    if (ParamGrpToMonitor != null)
                    {
                        // Created on the first step and reused afterwards, including across
                        // reruns.
                        if (_updateGroup == null)
                        {
                            _updateGroup = new UpdateReadGroup(_protocolsManager, _deviceBrick);
                        }
                        else
                        {
                            _updateGroup.ClearAllParams();
                        }

                        if (_monitoringParameterDict != null)
                        {
                            // One MoveNext per step. When the values are exhausted, Reset rewinds
                            // the enumerator and that step performs no read, so the next step
                            // starts again from the first parameter.
                            if (_operateEnumerator.MoveNext())
                            {
                                _updateGroup.ClearAllParams();
                                _updateGroup.Fill(_operateEnumerator);
                                // Connects only on the first read after start or after a failure.
                                if (_needConnection)
                                {
                                    _updateGroup.Connect();
                                    _needConnection = false;
                                }
                                // Only a FAILED result forces a reconnect; other results that are
                                // not success keep the connection.
                                var refreshResult = _updateGroup.PerformOnUpdateStep();
                                if (refreshResult != RefreshResult.SUCCEEDED &&
                                    refreshResult == RefreshResult.FAILED)
                                {
                                    _needConnection = true;
                                }
                            }
                            else
                            {
                                _operateEnumerator.Reset();
                            }
                        }

                        // Set after every step that has a group, whether or not a read happened or
                        // succeeded.
                        MonitoringParamRefreshed?.ChangeFrom(this, true);
                    }
                }
            }
            catch (Exception)
            {
                // ignored
            }
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            try
            {
                if (LastSelectedMonitoringGrp != null)
                {
                    LastSelectedMonitoringGrp.ValueChanged -= LastSelectedMonitoringGrp_ValueChanged;
                }

                // The read group is cleared and disconnected but kept, and BeforeRun sets
                // _needConnection again, so a later run reconnects the same object.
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

            return new object[0];
        }

        /// <summary>
        /// Clears the dictionary, reloads it from the currently selected group and creates a fresh
        /// enumerator, so DoOneStep never continues an enumerator over the changed dictionary.
        /// </summary>
        private void LoadMonitoringParameters()
        {
            if (_monitoringParameterDict == null)
            {
                _monitoringParameterDict = new Dictionary<string, IParameter>();
            }

            _operateEnumerator = null;
            _monitoringParameterDict.Clear();
            LoadMonitoredParameters(ParamGrpToMonitor);

            if (_monitoringParameterDict != null)
            {
                _operateEnumerator = _monitoringParameterDict.Values.GetEnumerator();
            }
        }

        /// <summary>
        /// Adds the group's own parameters, then recurses depth first into each subgroup, skipping
        /// duplicate Ids. Example: group A with p1 and p2 plus subgroup B with p2 and p3 yields p1,
        /// p2 from A, and p3. A null group adds nothing.
        /// </summary>
        private void LoadMonitoredParameters(IGroup group)
        {
            if (group != null)
            {
                if (group.GetSubgroups().Count > 0)
                {
                    foreach (var groupParam in group.GetParameters())
                    {
                        if (!_monitoringParameterDict.ContainsKey(groupParam.Id))
                        {
                            _monitoringParameterDict.Add(groupParam.Id, groupParam);
                        }
                    }

                    foreach (var subGrp in group.GetSubgroups())
                    {
                        LoadMonitoredParameters(subGrp);
                    }
                }
                else
                {
                    foreach (var groupParam in group.GetParameters())
                    {
                        if (!_monitoringParameterDict.ContainsKey(groupParam.Id))
                        {
                            _monitoringParameterDict.Add(groupParam.Id, groupParam);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Raised when the selected group changes; the lock keeps the rebuild from running in the
        /// middle of a DoOneStep.
        /// </summary>
        private void LastSelectedMonitoringGrp_ValueChanged(object sender, IAttribute attribute)
        {
            lock (_mutex)
            {
                LoadMonitoringParameters();
            }
        }

        /// <summary>
        /// Re-fetched from the environment model on every access once the kernel has a domain id;
        /// otherwise the last fetched value is returned.
        /// </summary>
        private IAttribute LastSelectedMonitoringGrp
        {
            get
            {
                if (this.kernel?.DomainId != null)
                {
                    _lastSelectedMonitoringGrpAtb =
                        _environmentPm?.GetElement(LastSelectedMonitoringGrpPath) as IAttribute;
                }

                return _lastSelectedMonitoringGrpAtb;
            }
        }

        /// <summary>
        /// Unlike the selected-group attribute, this one is cached after the first non-null lookup.
        /// </summary>
        private IAttribute MonitoringParamRefreshed
        {
            get
            {
                if (_monitoringParamRefreshedAtb == null)
                {
                    if (this.kernel?.DomainId != null)
                    {
                        _monitoringParamRefreshedAtb =
                            _environmentPm.GetElement(MonitoringParamsRefreshedPath) as IAttribute;
                    }
                }

                return _monitoringParamRefreshedAtb;
            }
        }

        /// <summary>
        /// Looked up by the selected attribute's string on every access. If the device model or the
        /// attribute is missing, the last group found is returned.
        /// </summary>
        private IGroup ParamGrpToMonitor
        {
            get
            {
                if (_deviceModel != null && LastSelectedMonitoringGrp != null)
                {
                    _paramGrpToMonitor = _deviceModel.GetGroup(LastSelectedMonitoringGrp.AsString());
                }

                return _paramGrpToMonitor;
            }
        }
    }
}
