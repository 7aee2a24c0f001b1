using ArchitectureLayer.Architecture;
using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;

namespace FortisCommandServices.Commands
{
    /// <summary>
    /// Autotune command service.
    /// Used to perform a command on the device.
    /// </summary>
    public class AutotuneClearCommandService : FortisCommandBaseService, IAsynchronousServiceLauncher
    {
        #region Attributes

        /// <summary>
        /// Service id const.
        /// </summary>
        public const string ServiceId = "AutotuneClearCommandService";

        /// <summary>
        /// Name of the asynchronous device service started by this command; it must match a service
        /// registered on the device brick, or the command does nothing.
        /// </summary>
        private const string AutotuneService = "AutoTuneClearLauncher";

        #endregion

        #region Constructors

        /// <summary>
        /// Constructor.
        /// </summary>
        /// <param name="serviceOwner">service owner</param>
        public AutotuneClearCommandService(IArchitectureElement serviceOwner)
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
            // Both a missing device and an unregistered launcher are treated as a silent no-op, so
            // callers cannot tell whether the clear was started.
            if (DeviceBrick != null && DeviceBrick.AsynchronousServiceExists(AutotuneService))
            {
                // This service passes itself as launcher, so completion is reported to
                // NotifyAsynchronousServiceExecutionFinished below, which ignores it.
                DeviceBrick.ExecuteAsynchronousDeviceService(AutotuneService, this);
            }

            // Always null: the outcome arrives asynchronously, not through this return value.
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
