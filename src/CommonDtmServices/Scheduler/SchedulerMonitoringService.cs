/*
 * While the device is synchronized, each loop step reads the parameters of the device model's
 * SchedulerMonitoringGroup through a reusable read group. The parameter list is looked up lazily
 * and cached, and the read group is created on the first upload and then kept. A flag set in
 * BeforeRun makes the first update connect, and a NeedReConnect result sets it again so a later
 * update reconnects. AfterRun clears and disconnects the group under a lock.
 */
using System;
using System.Collections.Generic;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using RENLAVO.ProtMgr.Architecture;
using ParametersManager.Valorizations.Parameters;
using CommonDtmServices.Update;

namespace CommonDtmServices.Scheduler
{
    public class SchedulerMonitoringService : BaseSchedulerMonitoringService
    {
        private const string serviceId = "SchedulerMonitoringService";

        // Constant
        private const string SchedulerMonitoringGroup = "SchedulerMonitoringGroup";
        private const string DeviceParametersModelLabel = "DeviceParameters";

        // Private Fields
        private UpdateGroup _updateGroup;
        private readonly IProtocolsManagerPort _protocolsManager;
        /// <summary>
        /// Cached by the property below. While the lookup returns null, it is retried on each
        /// access.
        /// </summary>
        private IList<IParameter> _schedulerMonitoringParameters;
        /// <summary>
        /// True means the next update must call Connect first.
        /// </summary>
        private bool _needConnection;
        /// <summary>
        /// Taken by AfterRun around clearing and disconnecting the group.
        /// </summary>
        private readonly object _lockObject;

        private IList<IParameter> SchedulerMonitoringParameters
        {
            get
            {
                if (_schedulerMonitoringParameters == null)
                {
                    // A missing group yields null, and UploadParameters then does nothing.
                    _schedulerMonitoringParameters = DeviceBrick?.ParametersManager?.GetModel(DeviceParametersModelLabel).GetGroup(SchedulerMonitoringGroup)?.GetParameters();
                }

                return _schedulerMonitoringParameters;
            }
        }

        public SchedulerMonitoringService(IDeviceBrick serviceOwner): base(serviceId, serviceOwner)
        {
            _protocolsManager = DeviceBrick?.ProtocolsManager;
            _lockObject = new object();
            ChangeWaitTime(2000);
        }

        protected override void DoOneStep()
        {
            try
            {
                if (IsOnline())
                {
                    UploadParameters();
                }
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Arms the connection flag so the first upload connects the read group, then returns true.
        /// </summary>
        public override bool BeforeRun(params object[] arguments)
        {
            bool ret = false;

            try
            {
                _needConnection = true;
                ret = true;
            }
            catch (Exception)
            {
            }
            return ret;
        }

        public override object[] AfterRun(bool interupted, params object[] arguments)
        {
            bool ret = false;
            try
            {
                lock (_lockObject)
                {
                    if (_updateGroup != null)
                    {
                        _updateGroup.ClearAllParams();
                        _updateGroup.Disconnect();
                    }
                }

                ret = true;
            }
            catch (Exception)
            {
                // ignored
            }

            return new object[] { ret };
        }

        #region Private methods

        private void UploadParameters()
        {
            if (SchedulerMonitoringParameters != null)
            {
                var paramEnumerator = SchedulerMonitoringParameters.GetEnumerator();

                if (_updateGroup == null)
                {
                    // This UpdateReadGroup is reused on later steps until the service ends.
                    _updateGroup = new UpdateReadGroup(_protocolsManager, DeviceBrick);
                }
                else
                {
                    _updateGroup.ClearAllParams();
                }

                // On each pass the group is cleared and refilled from the same enumerator. Fill
                // decides how many parameters it takes, and the loop runs until the enumerator is
                // exhausted.
                while (paramEnumerator != null && paramEnumerator.MoveNext())
                {
                    _updateGroup.ClearAllParams();
                    _updateGroup.Fill(paramEnumerator);

                    if (_needConnection)
                    {
                        _updateGroup.Connect();
                        _needConnection = false;
                    }
                    var result = _updateGroup.PerformOnUpdateStep();
                    // The reconnect is deferred to the next pass or step rather than retried now.
                    if (result == RefreshResult.NeedReConnect)
                    {
                        _needConnection = true;
                    }
                }
            }
        }

        #endregion
    }
}
