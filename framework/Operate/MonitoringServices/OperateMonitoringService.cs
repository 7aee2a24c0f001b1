using System.Collections.Generic;
using ArchitectureLayer.Services;
using ParametersManager.Valorizations.Parameters;
using RENLAVO.SysDev.Architecture;

namespace Operate.MonitoringServices
{
    /// <summary>
    /// The loop that keeps the Operate view's values up to date: registered on the device under
    /// the id "OperateMonitoringService", which its launcher starts, pauses and resumes. Each
    /// step (DoOneStep) reads what GetUploadParameters names from the device.
    /// </summary>
    public abstract class OperateMonitoringService : AsynchronousServiceLoop
    {
        public const string OperateMonitoringServiceId = "OperateMonitoringService";

        protected OperateMonitoringService(IDeviceBrick serviceOwner)
            : base(OperateMonitoringServiceId, serviceOwner)
        {
        }

        /// <summary>The parameters the Operate view shows, read from the device at each step.</summary>
        protected abstract IList<IParameter> GetUploadParameters();
    }
}
