/*
 * Runs as a looping asynchronous service that keeps reading the device parameters of the
 * monitoring group selected in the environment model. The group id comes from the
 * LastSelectedMonitoringGrp attribute. BeforeRun subscribes to that attribute, collects the
 * group's parameters, including those of all subgroups, into a dictionary, and opens an enumerator
 * over them. Each DoOneStep advances that enumerator, fills an UpdateReadGroup from it, connects
 * when needed, performs one update and then raises the refreshed attribute. A selection change
 * rebuilds the dictionary under the lock that steps also take, and AfterRun unsubscribes and
 * disconnects the read group.
 */
using ArchitectureLayer;
using ArchitectureLayer.Services;
using AtsBasicServicesCommon;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using System.Collections.Generic;

namespace AtsBasicDtmServices.MonitoringParameterGridService
{
    /// <summary>
    /// Monitoring parameters service class
    /// </summary>
    public class MonitorParametersService : AsynchronousServiceLoop
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="MonitorParametersService" /> class.
        /// </summary>
        /// <param name="serviceOwner">The service owner.</param>
        public MonitorParametersService(IDeviceBrick serviceOwner)
              : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
            _deviceModel = _deviceBrick.ParametersManager?.GetModel("DeviceParameters");
            _protocolsManager = _deviceBrick.ProtocolsManager;
            // Lock object shared by DoOneStep and the selection-change handler.
            _mutex = new object();
        }

        #endregion

        #region Override Service Methods

        public override bool BeforeRun(params object[] arguments)
        {
            try
            {
                // Forces a Connect on the first step that has a parameter to read.
                _needConnection = true;
                // The element id here uses a fixed "AtsBasic" domain prefix rather than
                // kernel.DomainId.
                _environmentPm = kernel.ElementsProvider.GetElement<ParametersManagerBrick>("AtsBasic#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                if (LastSelectedMonitoringGrp != null)
                {
                    // Subscribing before the first load lets later selections rebuild the list.
                    LastSelectedMonitoringGrp.ValueChanged += LastSelectedMonitoringGrp_ValueChanged;
                }

                LoadMonitoringParameters();
            }
            catch
            {
                // ignored
            }
            // Returns true even if setup threw, so the loop runs with whatever was resolved.
            return true;
        }

        /// <summary>
        ///   Override this method to define the code to be executed after service running end.
        /// </summary>
        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            try
            {
                if (LastSelectedMonitoringGrp != null)
                {
                    LastSelectedMonitoringGrp.ValueChanged -= LastSelectedMonitoringGrp_ValueChanged;
                }

                if (_updateGroup != null)
                {
                    // Parameters are cleared before disconnecting, and dropping the enumerator
                    // means the next run starts from the list that BeforeRun rebuilds.
                    _updateGroup.ClearAllParams();
                    _updateGroup.Disconnect();
                    _operateEnumerator = null;
                }

                if (_needDisconnection)
                {
                    _needDisconnection = false;
                }
            }
            catch
            {
                // ignored
            }

            return new object[0];
        }
        #endregion

        #region Methods

        /// <summary>
        ///   Define the processing to be done
        /// </summary>
        protected override void DoOneStep()
        {
            try
            {
                // The step runs under _mutex so the handler cannot clear the dictionary while the
                // enumerator is in use.
                lock (_mutex)
                {
                    if (ParamGrpToMonitor != null)
                    {
                        // The read group is created on the first step with a resolved group; later
                        // steps only clear it.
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
                            // When MoveNext reaches the end, that step resets the enumerator and
                            // reads nothing, and the next step starts again from the first
                            // parameter.
                            if (_operateEnumerator.MoveNext())
                            {
                                _updateGroup.ClearAllParams();
                                // Filled from the enumerator's current position; how many
                                // parameters it takes is up to UpdateReadGroup.
                                _updateGroup.Fill(_operateEnumerator);
                                // Connects only on the first fill and after a lost communication.
                                if (_needConnection)
                                {
                                    _updateGroup.Connect();
                                    _needConnection = false;
                                }

                                var result = _updateGroup.PerformOnUpdateStep();
                                // Only CommunicationLost schedules a reconnect; the None test adds
                                // nothing to that equality.
                                if (result != RefreshResult.None && result == RefreshResult.CommunicationLost)
                                {
                                    _needConnection = true;
                                }
                            }
                            else
                            {
                                _operateEnumerator.Reset();
                            }
                        }

                        // The refreshed flag is set on every step where a group resolves, even
                        // when nothing was read.
                        MonitoringParamRefreshed?.ChangeFrom(this, true);
                    }
                }
            }
            catch
            {
                // ignored
            }
        }
        #endregion

        #region load monitoring parameters

        /// <summary>
        /// Gets the parameter group to be monitored.
        /// </summary>
        /// <value>The parameter group to be monitored.</value>
        private IGroup ParamGrpToMonitor
        {
            get
            {
                if (_deviceModel != null && LastSelectedMonitoringGrp != null)
                {
                    // Re-resolved on every access from the selection's text value, so it follows
                    // the latest selection; when the model or attribute is null, the previously
                    // found group is returned.
                    _paramGrpToMonitor = _deviceModel.GetGroup(LastSelectedMonitoringGrp.AsString());
                }

                return _paramGrpToMonitor;
            }
        }

        /// <summary>
        /// Method to load monitoring parameters
        /// </summary>
        private void LoadMonitoringParameters()
        {
            if (_monitoringParameterDict == null)
            {
                _monitoringParameterDict = new Dictionary<string, IParameter>();
            }

            // The old enumerator is dropped before Clear, because clearing the dictionary
            // invalidates it.
            _operateEnumerator = null;
            _monitoringParameterDict.Clear();
            LoadMonitoredParameters(ParamGrpToMonitor);
            if (_monitoringParameterDict != null)
            {
                // The new enumerator starts before the first element, so the next step's MoveNext
                // lands on it.
                _operateEnumerator = _monitoringParameterDict.Values.GetEnumerator();
            }
        }

        /// <summary>
        ///   Get last selected monitoring parameter
        /// </summary>
        private IAttribute LastSelectedMonitoringGrp
        {
            get
            {
                // Re-fetched on each access while the kernel has a domain id; otherwise the last
                // cached value is returned.
                if (kernel?.DomainId != null)
                {
                    _lastSelectedMonitoringGrpAtb =
                    _environmentPm?.GetElement(LastSelectedMonitoringGrpPath) as IAttribute;
                }

                return _lastSelectedMonitoringGrpAtb;
            }
        }

        /// <summary>
        ///   Get Monitoring parameter refreshed attribute
        /// </summary>
        private IAttribute MonitoringParamRefreshed
        {
            get
            {
                // Cached after the first non-null lookup.
                if (_monitoringParamRefreshedAtb == null)
                {
                    if (kernel?.DomainId != null)
                    {
                        _monitoringParamRefreshedAtb =
                            _environmentPm.GetElement(MonitoringParamsRefreshedPath) as IAttribute;
                    }
                }

                return _monitoringParamRefreshedAtb;
            }
        }

        /// <summary>
        /// Loading the parameters
        /// </summary>
        /// <param name="group">selected group</param>
        private void LoadMonitoredParameters(IGroup group)
        {
            if (group != null)
            {
                // Both branches add the group's own parameters; only groups with subgroups
                // recurse, depth-first.
                if (group.GetSubgroups().Count > 0)
                {
                    // add param
                    foreach (var param in group.GetParameters())
                    {
                        // The first occurrence of an Id wins: group A with p1, p2 and subgroup B
                        // with p2, p3 yields p1, p2 (from A), p3.
                        if (!_monitoringParameterDict.ContainsKey(param.Id))
                        {
                            _monitoringParameterDict.Add(param.Id, param);
                        }
                    }

                    foreach (var subGroup in group.GetSubgroups())
                    {
                        LoadMonitoredParameters(subGroup);
                    }
                }
                else
                {
                    foreach (var param in group.GetParameters())
                    {
                        if (!_monitoringParameterDict.ContainsKey(param.Id))
                        {
                            _monitoringParameterDict.Add(param.Id, param);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Handle the Selected grup
        /// </summary>
        /// <param name="sender">IdentificationData- service owner</param>
        /// <param name="attribute">attribute</param>
        private void LastSelectedMonitoringGrp_ValueChanged(object sender, IAttribute attribute)
        {
            // Takes the step lock so the list is rebuilt only between steps.
            lock (_mutex)
            {
                LoadMonitoringParameters();
            }
        }
        #endregion

        #region Private members

        private const string ServiceId = "MonitorParametersService";
        private IAttribute _monitoringParamRefreshedAtb;
        private IAttribute _lastSelectedMonitoringGrpAtb;
        private Dictionary<string, IParameter> _monitoringParameterDict;
        private readonly IModel _deviceModel;
        private IGroup _paramGrpToMonitor;
        private UpdateGroup _updateGroup;
        private bool _needConnection;
        private readonly object _mutex;
        private bool _needDisconnection;
        private readonly IProtocolsManagerPort _protocolsManager;
        private readonly IDeviceBrick _deviceBrick;
        /// <summary>
        /// Its position carries across steps, so successive steps walk the list.
        /// </summary>
        private IEnumerator<IParameter> _operateEnumerator;
        private ParametersManagerBrick _environmentPm;
        private const string MonitoringParamsRefreshedPath = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#MoniteredParamRefereshed";
        private const string LastSelectedMonitoringGrpPath = "MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#LastSelectedMoniteringParamGroup";
        #endregion
    }
}
