/*
 * Base for periodic monitoring loops that belong to a device. It keeps the owning device and its
 * parent system device's extra-data parameters, so subclasses can check in each step whether the
 * device is synchronized before doing work.
 */
using ArchitectureLayer.Services;
using System;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace CommonDtmServices.Scheduler
{
    public abstract class BaseSchedulerMonitoringService : AsynchronousServiceLoop
    {
        #region Private Fields
        protected IDeviceBrick DeviceBrick;
        private IParametersManagerPort _extraDataParameterMgrPort;

        #endregion

        private const string SynchronizedAttributePath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";

        protected BaseSchedulerMonitoringService(string serviceId, IServiceOwner serviceOwner) : base(serviceId, serviceOwner)
        {
            // The cast gives null when the owner is not a DeviceBrick. Then both DeviceBrick and
            // the extra-data port stay null, and IsOnline always returns false.
            DeviceBrick = serviceOwner as DeviceBrick;

            var systemDevice = DeviceBrick?.ParentDevice as SystemDeviceBrick;
            _extraDataParameterMgrPort = systemDevice?.ExtraDataParametersManager;
        }

        #region Protected Methods
        /// <summary>
        /// True only when the Synchronized attribute reads "YES", ignoring case. A missing port, a
        /// missing attribute or an exception all give false.
        /// </summary>
        protected bool IsOnline() 
        {
            bool ret = false;

            try
            {
                var sychronizeAttribute = _extraDataParameterMgrPort?.GetAttribute(SynchronizedAttributePath);
                if (sychronizeAttribute != null)
                {
                    ret = sychronizeAttribute.AsString().Equals("YES", StringComparison.InvariantCultureIgnoreCase);
                }
            }
            catch (Exception)
            {
                // ignored
            }

            return ret;
        }
        #endregion
    }
}
