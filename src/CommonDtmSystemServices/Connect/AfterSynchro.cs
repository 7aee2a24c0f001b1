/*
 * Runs the AfterConnectedMode service on a sub-device and returns its results unchanged.
 */
using ArchitectureLayer.Services;

namespace CommonDtmSystemServices.Connect
{
    public class AfterSynchro : SynchronousConnectService
    {
        #region Constants
        private const string AfterConnectedModeServiceId = "AfterConnectedMode";
        #endregion
        #region Constructors
        public AfterSynchro(IServiceOwner serviceOwner) : base(AfterConnectedModeServiceId, serviceOwner, AfterConnectedModeServiceId) { }
        #endregion
        /// <summary>
        /// An empty array comes back when no sub-device both offered and initialized the service.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments) { return DoExecuteOnDevice(arguments); }
    }
}
