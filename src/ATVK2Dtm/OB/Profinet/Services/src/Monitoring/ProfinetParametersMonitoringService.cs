/*
 * Periodically polls a device's PROFINET monitoring parameters through the protocols manager, but
 * only while the root device's active-node attribute holds one exact slot string. BeforeRun arms a
 * connection request. Each DoOneStep reads the active node and, on a match, feeds the parameters
 * of the ProfinetMonitoringParametersList group into a lazily created UpdateReadGroup. AfterRun
 * clears and disconnects that group. The update group and the _needConnection flag are shared
 * across these calls, and steps and teardown take the same lock.
 */
using System;
using System.Collections.Generic;
using ArchitectureLayer.Services;
using CommonDtmShared.Common;
using CommonDtmServices.Update;
using RENLAVO.ProtMgr.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;
using CommonDtmServices.EthernetDiagnostics;

namespace ATVK2Dtm.OB.Profinet.Services.src.Monitoring
{
    public class ProfinetParametersMonitoringService : AsynchronousServiceLoop
    {
        private const string ActiveNodePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#ActiveNode";
        /// <summary>
        /// Re-read from the extra-data model on every step, so a change of active node takes effect
        /// at the next poll.
        /// </summary>
        private IAttribute _activeNode;
        private IDeviceBrick _deviceBrick;
        private readonly IProtocolsManagerPort _protocolsManager;
        private readonly IParametersManagerPort _extraDataParametersManagerBrick;
        private readonly object _lockObject;
        /// <summary>
        /// Created on the first matching step and reused afterwards; it stays null, and AfterRun
        /// skips it, if no step ever uploaded.
        /// </summary>
        private UpdateGroup _updateGroup;
        /// <summary>
        /// Set by BeforeRun and after an external configuration change; the next upload connects
        /// the group once and clears the flag.
        /// </summary>
        private bool _needConnection;

        private IList<IParameter> ProfinetMonitoringParametersGroup
        {
            get
            {
                return DevicePm?.GetGroup("ProfinetMonitoringParametersList")?.GetParameters();
            }
        }

        private IModel DevicePm
        {
            get
            {
                return _deviceBrick?.ParametersManager?.GetModel("DeviceParameters");
            }
        }

        public ProfinetParametersMonitoringService(IDeviceBrick serviceOwner)
            : base("ProfinetParametersMonitoringService", serviceOwner)
        {
            // Parameters and protocols come from the owner's parent device, while the active-node
            // attribute comes from the root device. If either device is missing, the matching
            // fields stay null and steps do nothing.
            _deviceBrick = serviceOwner?.ParentDevice;
            _protocolsManager = _deviceBrick?.ProtocolsManager;
            var device = serviceOwner?.GetRootDevice();
            if (device != null)
            {
                _extraDataParametersManagerBrick = device?.ExtraDataParametersManager;
            }
            _lockObject = new object();
            ChangeWaitTime(2000);
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            bool ok = false;
            try
            {
                // Taking the same lock as DoOneStep keeps teardown from clearing or disconnecting
                // the group while a step is filling or polling it.
                lock (_lockObject)
                {
                    if (_updateGroup != null)
                    {
                        _updateGroup.ClearAllParams();
                        _updateGroup.Disconnect();
                    }
                }

                ok = true;
            }
            catch (Exception)
            {
            }

            return new object[] { ok };
        }

        public override bool BeforeRun(params object[] arguments)
        {
            var ok = false;

            try
            {
                _needConnection = true;
                ok = true;
            }
            catch (Exception)
            {
            }

            return ok;
        }

        protected override void DoOneStep()
        {
            lock (_lockObject)
            {
                try
                {
                    _activeNode = _extraDataParametersManagerBrick?.GetElement(ActiveNodePath) as IAttribute;
                    // Only an exact, case-sensitive match of the whole string triggers an upload.
                    // Any exception from the lookup or the upload is swallowed, and the step ends
                    // with nothing reported.
                    if (_activeNode != null && _activeNode.AsString().Equals("Slot A - PROFINET (VW3A3647)"))
                    {
                        UploadParameters();
                    }
                }
                catch (Exception)
                {
                }
            }
        }

        private void UploadParameters()
        {
            // The group property looks the model up anew on each access; a missing model or group
            // makes the whole upload a no-op.
            if (ProfinetMonitoringParametersGroup != null)
            {
                IEnumerator<IParameter> enumerator = ProfinetMonitoringParametersGroup?.GetEnumerator();

                if (_updateGroup == null)
                {
                    _updateGroup = new UpdateReadGroup(_protocolsManager, _deviceBrick);
                }
                else
                {
                    _updateGroup.ClearAllParams();
                }

                while (enumerator != null && enumerator.MoveNext())
                {
                    _updateGroup.ClearAllParams();
                    _updateGroup.Fill(enumerator);

                    if (_needConnection)
                    {
                        _updateGroup.Connect();
                        _needConnection = false;
                    }
                    // Only ConfigurationChangedExternally changes state, arming a reconnect for
                    // the next pass; other results that are not UpToDate leave everything as it
                    // is.
                    var result = _updateGroup.PerformOnUpdateStep();

                    if (result != RefreshResult.UpToDate)
                    {
                        if (result == RefreshResult.ConfigurationChangedExternally)
                        {
                            _needConnection = true;
                        }
                    }
                }
            }
        }
    }
}
