/*
 * Polls one fixed device parameter group, with all its nested subgroups, through a read update
 * group on each step of an asynchronous service loop. The constructor resolves the group once from
 * the device parameters manager. Each DoOneStep rebuilds the parameter dictionary from that group,
 * then walks its values, filling the update group from one shared enumerator and running an update
 * step per pass. BeforeRun sets the connection flag so the first pass connects, a NeedReConnect
 * result sets it again, and AfterRun clears and disconnects the update group.
 */
using ArchitectureLayer.Services;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ValriZo.Common;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System.Collections.Generic;
using CommonDtmServices.Update;

namespace ValriZo.MasterSlave
{
    /// <summary>
    /// service is used to read the parameters of the master /slave architecture group
    /// </summary>
    public class MasterSlaveArchitecureService : AsynchronousServiceLoop
    {
        /// <summary>
        /// The getter creates the dictionary whenever the field is null, so reads never return
        /// null, even after the setter stores null.
        /// </summary>
        public Dictionary<string, IParameter> MonitoringParamDict
        {
            get
            {
                return monitoringParameterDict ?? (monitoringParameterDict = new Dictionary<string, IParameter>());
            }
            set { monitoringParameterDict = value; }
        }
        private Dictionary<string, IParameter> monitoringParameterDict;
        private const string ServiceId = "MasterSlaveArchitectureService";
        private const string environmentPM = "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel";
        private readonly IParametersManagerPort devicePm;

        private const string GroupPath = "MDL#DeviceParameters|GRP#";
        private readonly object mutex;
        private string ParamGrpToMonitor = "MasterSlaveArchitectureGroup";
        private IGroup _paramGrpToMonitor;


        /// <summary>
        /// Created on the first DoOneStep and reused by every later step and run; AfterRun
        /// disconnects it but keeps the instance.
        /// </summary>
        private UpdateGroup updateGroup;
        private bool _needConnection;
        private bool _needDisconnection;
        private readonly IProtocolsManagerPort protocolsManager;

        private RENLAVO.SysDev.Architecture.IDeviceBrick _deviceBrick;
        public MasterSlaveArchitecureService(RENLAVO.SysDev.Architecture.IDeviceBrick serviceOwner)
            : base(ServiceId, serviceOwner)
        {
            _deviceBrick = serviceOwner;
            devicePm = serviceOwner.ParametersManager;
            protocolsManager = _deviceBrick.ProtocolsManager;
            mutex = new object();
            if (devicePm != null)
            {
                // Resolved only here; if the parameters manager is null or the path does not name
                // a group, the field stays null and every load adds nothing.
                _paramGrpToMonitor = devicePm.GetElement(GroupPath + ParamGrpToMonitor) as IGroup;
            }
        }

        /// <summary>
        /// Adds the group's own parameters, then recurses into each subgroup, flattening the tree
        /// into one dictionary keyed by parameter Id where the first Id met wins: a group with p1
        /// and p2 and a subgroup with p2 and p3 yields p1 and p2 from the parent, plus p3.
        /// </summary>
        private void LoadMoniterdParamters(IGroup group)
        {
            if (group != null && group.GetSubgroups().Count > 0)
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
            else if (group != null)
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

        protected override void DoOneStep()
        {
            lock (mutex)
            {
                if (ParamGrpToMonitor != null)
                {
                    if (MonitoringParamDict != null)
                    {
                        // Rebuilt on every step, so changes to the group's contents show up on the
                        // next pass.
                        MonitoringParamDict.Clear();
                    }
                    LoadMoniterdParamters(_paramGrpToMonitor);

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
                        // MoveNext here decides whether another pass runs; how far Fill advances
                        // the same enumerator is up to UpdateGroup.
                        var parameterEnumerator = MonitoringParamDict.Values.GetEnumerator();
                        while (parameterEnumerator.MoveNext())
                        {
                            updateGroup.ClearAllParams();
                            updateGroup.Fill(parameterEnumerator);
                            if (_needConnection)
                            {
                                // Runs only when the flag is set, by BeforeRun or by a
                                // NeedReConnect result on an earlier pass.
                                updateGroup.Connect();
                                _needConnection = false;
                            }
                            var rslt = updateGroup.PerformOnUpdateStep();
                            if (rslt == RefreshResult.NeedReConnect)
                            {
                                _needConnection = true;
                            }
                        }
                    }
                }
            }
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            if (updateGroup != null)
            {
                updateGroup.ClearAllParams();
                updateGroup.Disconnect();
            }
            if (_needDisconnection)
            {
                _needDisconnection = false;
            }
            return new object[0];
        }

        public override bool BeforeRun(params object[] arguments)
        {
            _needConnection = true;
            return true;
        }
    }
}
