/*
 * Monitors the parameters of a device group chosen through an environment attribute, reading them
 * through a read update group one step at a time. BeforeRun subscribes to changes of the attribute
 * that names the selected group and builds a flat parameter dictionary with an enumerator over it;
 * a change of that attribute rebuilds both under the same lock DoOneStep takes. Each DoOneStep
 * advances the enumerator once, fills and refreshes the update group, resets the enumerator at the
 * end of the values and sets the refreshed attribute to true. AfterRun unsubscribes and
 * disconnects the update group.
 */
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ValriZo.Common;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System.Collections.Generic;
using CommonDtmServices.Update;

namespace ValriZo.MonitoringParameterGridService
{
    public class MonitorParametersService : AsynchronousServiceLoop
    {
        /// <summary>
        /// The getter creates the dictionary whenever the field is null, so reads never return
        /// null.
        /// </summary>
        private Dictionary<string, IParameter> MonitoringParamDict
        {
            get
            {
                return monitoringParameterDict ?? (monitoringParameterDict = new Dictionary<string, IParameter>());
            }
            set { monitoringParameterDict = value; }
        }
        private string lastMonitoredGroupId = string.Empty;
        private IAttribute monitoringParamRefereshedAtb = null;
        private const string monitoingParamsRefereshed = @"MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#MoniteredParamRefereshed";
        private const string environmentPM = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private IAttribute lastSelectedMonitoringGrpAtb = null;
        private const string lastSelectedMonitoringGrp = @"MDL#Environment|CFG#AdditionnalStates|CFG#MonitoringParamGrid|ATB#LastSelectedMoniteringParamGroup";
        private Dictionary<string, IParameter> monitoringParameterDict;
        private readonly IParametersManagerPort devicePm;

        private IGroup _paramGrpToMonitor;

        private const string GroupPath = "MDL#DeviceParameters|GRP#";
        private const string ServiceId = "MonitorParametersService";
        private UpdateGroup updateGroup;
        private bool _needConnection;
        private readonly object mutex;
        private bool _needDisconnection;

        private readonly IProtocolsManagerPort protocolsManager;

        private RENLAVO.SysDev.Architecture.IDeviceBrick _deviceBrick;
        /// <summary>
        /// Looks the group up again on every read, appending the current string value of the
        /// selected-group attribute to GroupPath; when the parameters manager or that attribute is
        /// null it returns the last group found. If the path does not name a group, the cached
        /// field becomes null.
        /// </summary>
        private IGroup ParamGrpToMonitor
        {
            get
            {
                if (devicePm != null && LastSelectedMonitoringGrp != null)
                {
                    _paramGrpToMonitor = devicePm?.GetElement(GroupPath + LastSelectedMonitoringGrp?.AsString()) as IGroup;
                }
                return _paramGrpToMonitor ?? null;
            }
            set
            {
                _paramGrpToMonitor = value;
            }
        }

        /// <summary>
        /// Clears the dictionary, reloads it from the currently selected group and then takes a new
        /// enumerator; the old enumerator cannot be kept, because a Dictionary enumerator throws on
        /// MoveNext once the dictionary has been changed.
        /// </summary>
        private void LoadMonitoringParameters()
        {
            if (MonitoringParamDict == null)
            {
                MonitoringParamDict = new Dictionary<string, IParameter>();
            }
            operateEnumerator = null;
            MonitoringParamDict.Clear();
            if (ParamGrpToMonitor != null)
            {
                LoadMoniterdParamters(ParamGrpToMonitor);
            }
            if (MonitoringParamDict != null)
            {
                operateEnumerator = MonitoringParamDict.Values.GetEnumerator();
            }
        }

        /// <summary>
        /// Replaced by LoadMonitoringParameters and advanced by DoOneStep.
        /// </summary>
        private IEnumerator<IParameter> operateEnumerator;
        /// <summary>
        /// Queries the environment parameters manager through kernel on every read; if that lookup
        /// fails, the attribute found earlier is returned, so once found it stays available.
        /// </summary>
        private IAttribute LastSelectedMonitoringGrp
        {
            get
            {
                if (kernel != null && kernel.DomainId != null)
                {
                    var environmentPm = kernel.ElementsProvider.GetElement(kernel.DomainId + environmentPM) as ParametersManagerBrick;

                    if (environmentPm != null)
                    {
                        var atb = environmentPm.GetElement(lastSelectedMonitoringGrp) as IAttribute;
                        if (atb != null)
                        {
                            lastSelectedMonitoringGrpAtb = atb;
                        }
                    }
                }
                return lastSelectedMonitoringGrpAtb;
            }
            set
            {
                lastSelectedMonitoringGrpAtb = value;
            }
        }

        /// <summary>
        /// Unlike LastSelectedMonitoringGrp, this looks up only while the cached attribute is null,
        /// and the first attribute found is kept for all later reads.
        /// </summary>
        private IAttribute MonitoringParamRefreshed
        {
            get
            {
                if (monitoringParamRefereshedAtb == null && kernel != null && kernel.DomainId != null)
                {
                    var environmentPm = kernel.ElementsProvider.GetElement(kernel.DomainId + environmentPM) as ParametersManagerBrick;

                    if (environmentPm != null)
                    {
                        var atb = environmentPm.GetElement(monitoingParamsRefereshed) as IAttribute;
                        if (atb != null)
                        {
                            monitoringParamRefereshedAtb = atb;
                        }
                    }
                }
                return monitoringParamRefereshedAtb;
            }
            set
            {
                monitoringParamRefereshedAtb = value;
            }
        }

        public MonitorParametersService(RENLAVO.SysDev.Architecture.IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
            devicePm = serviceOwner.ParametersManager;
            protocolsManager = _deviceBrick.ProtocolsManager;
            mutex = new object();
        }

        /// <summary>
        /// Adds the group's own parameters, then recurses into each subgroup, flattening the tree
        /// into one dictionary where the first parameter with a given Id wins: a group with p1 and
        /// p2 and a subgroup with p2 and p3 yields p1 and p2 from the parent, plus p3. A null group
        /// adds nothing.
        /// </summary>
        private void LoadMoniterdParamters(IGroup group)
        {
            if (group != null)
            {
                if (group.GetSubgroups().Count > 0)
                {
                    foreach (var parameter in group.GetParameters())
                    {
                        if (!MonitoringParamDict.ContainsKey(parameter.Id))
                        {
                            MonitoringParamDict.Add(parameter.Id, parameter);
                        }
                    }
                    foreach (var g in group.GetSubgroups())
                    {
                        LoadMoniterdParamters(g);
                    };
                }
                else
                {
                    foreach (var parameter in group.GetParameters())
                    {
                        if (!MonitoringParamDict.ContainsKey(parameter.Id))
                        {
                            MonitoringParamDict.Add(parameter.Id, parameter);
                        }
                    }
                }
            }
        }


        protected override void DoOneStep()
        {
            lock (mutex)
            {
                if (ParamGrpToMonitor != null)
                {
                    if (updateGroup == null)
                    {
                        updateGroup = new UpdateReadGroup(protocolsManager, _deviceBrick);
                    }
                    else
                    {
                        updateGroup.ClearAllParams();
                    }
                    if (MonitoringParamDict != null)
                    {
                        // Each step moves the enumerator once before Fill, so successive steps
                        // walk the values in turn. When MoveNext reports the end, the enumerator
                        // is reset and that step does no read; the next step starts again from the
                        // first value.
                        if (operateEnumerator.MoveNext())
                        {
                            updateGroup.ClearAllParams();
                            updateGroup.Fill(operateEnumerator);
                            if (_needConnection)
                            {
                                // Runs only when the flag is set, by BeforeRun or by a
                                // NeedReConnect result on an earlier step.
                                updateGroup.Connect();
                                _needConnection = false;
                            }
                            var rslt = updateGroup.PerformOnUpdateStep();
                            if (rslt == RefreshResult.NeedReConnect)
                            {
                                _needConnection = true;
                            }
                        }
                        else
                        {
                            operateEnumerator.Reset();
                        }
                    }

                    // Set on every step that has a selected group, including the step that only
                    // resets the enumerator; it is skipped while the attribute has not been found.
                    MonitoringParamRefreshed?.ChangeFrom(this, true);
                }
            }
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            if (LastSelectedMonitoringGrp != null)
            {
                // Removes the handler added in BeforeRun, so selection changes no longer rebuild
                // the dictionary once the run is over.
                LastSelectedMonitoringGrp.ValueChanged -= LastSelectedMonitoringGrp_ValueChanged;
            }
            if (updateGroup != null)
            {
                updateGroup.ClearAllParams();
                updateGroup.Disconnect();
                operateEnumerator = null;

            }
            if (_needDisconnection)
            {
                _needDisconnection = false;
            }
            return new object[0];
        }

        public override bool BeforeRun(params object[] arguments)
        {
            // Makes the first reading step connect the update group.
            _needConnection = true;
            if (LastSelectedMonitoringGrp != null)
            {
                LastSelectedMonitoringGrp.ValueChanged += LastSelectedMonitoringGrp_ValueChanged;
            }
            // Builds the dictionary and enumerator before the first DoOneStep, which calls
            // MoveNext on the enumerator.
            LoadMonitoringParameters();
            return true;
        }

        /// <summary>
        /// The lock stops the rebuild from replacing the dictionary and enumerator in the middle of
        /// a DoOneStep.
        /// </summary>
        private void LastSelectedMonitoringGrp_ValueChanged(object sender, IAttribute attribute)
        {
            lock (mutex)
            {
                LoadMonitoringParameters();
            }
        }
    }
}
