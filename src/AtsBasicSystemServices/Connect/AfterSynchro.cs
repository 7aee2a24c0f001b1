using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace AtsBasicSystemServices.Connect
{
    /// <summary>
    /// Class mapped on AfterConnectedMode Service. This Service is not mapped in the DTM but it is called after the Connect step when the DTM is not in the parameters Online/Offline synchro.
    /// </summary>
    internal class AfterSynchro : SynchronousConnectService
    {
        /// <summary>
        /// Id of the overrided service.
        /// </summary>
        private const string AfterConnectedModeServiceId = "AfterConnectedMode";

        /// <summary>
        /// This device brick.
        /// </summary>
        private readonly IDeviceBrick _systemDeviceBrick;

        /// <summary>
        /// The same id is passed as both the service id and the last base constructor argument.
        /// </summary>
        public AfterSynchro(IServiceOwner serviceOwner) : base(AfterConnectedModeServiceId, serviceOwner, AfterConnectedModeServiceId)
        {
            // Null when the owner is not a SystemDeviceBrick. This class never reads it.
            _systemDeviceBrick = serviceOwner as SystemDeviceBrick;
        }

        /// <summary>
        /// This method is called to perform the desired operation.
        /// </summary>
        /// <param name="arguments">List of arguments.</param>
        /// <returns>Result of the execution on the device.</returns>
        protected override object[] DoExecute(params object[] arguments)
        {
            // The device result is returned as is, with no check or wrapping.
            return DoExecuteOnDevice(arguments);
        }
    }
}
