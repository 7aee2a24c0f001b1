using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Autotune command service.
    /// Used to perform a command on the device.
    /// </summary>
    public class AutotuneCommandService : FortisCommandBaseService, IAsynchronousServiceLauncher
    {
        #region Attributes

        /// <summary>
        /// Service id const.
        /// </summary>
        public const string ServiceId = "AutotuneCommandService";

        /// <summary>
        /// Name of the asynchronous device service that starts autotuning; it must match a service
        /// registered on the device brick, or the command does nothing.
        /// </summary>
        private const string AutotuneService = "AutotuneLauncher";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">service owner</param>
        public AutotuneCommandService(IArchitectureElement serviceOwner)
            : base(ServiceId, serviceOwner)
        {
        }

        #endregion

        #region IService implementation

        /// <summary>
        /// Really performs the service work.
        /// </summary>
        /// <param name="arguments">service entry</param>
        /// <returns>service result(true if is synchronized, else false)</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // A missing device or an unregistered launcher both give a silent no-op, so callers
            // cannot tell whether autotuning started.
            if (DeviceBrick != null && DeviceBrick.AsynchronousServiceExists(AutotuneService))
            {
                // This service is the launcher, so the end of autotuning is reported to
                // NotifyAsynchronousServiceExecutionFinished, which currently ignores the result.
                DeviceBrick.ExecuteAsynchronousDeviceService(AutotuneService, this);
            }

            // Always null: the result arrives asynchronously, not through this return value.
            return null;
        }

        #endregion

        #region IServiceLauncher implementation

        /// <summary>
        /// Notification of asynchronous service is finished.
        /// </summary>
        /// <param name="serviceId">asynchronous service id</param>
        /// <param name="iServiceOwner">owner of the service</param>
        /// <param name="result">result of the service execution
        /// null value can not be return because it's an asynchronous service</param>
        public void NotifyAsynchronousServiceExecutionFinished(string serviceId, IServiceOwner iServiceOwner, object[] result)
        {
        }

        #endregion
    }
}
