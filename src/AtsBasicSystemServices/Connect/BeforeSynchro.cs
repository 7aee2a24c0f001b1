using ArchitectureLayer.Services;
using RENLAVO.SysDev.Architecture;
using System;

namespace AtsBasicSystemServices.Connect
{
    /// <summary>
    /// Class mapped on BeforeConnectedMode Service. This Service is not mapped in the DTM but it is called before the Connect step when the DTM is not in the parameters Online/Offline synchro
    /// </summary>
    internal class BeforeSynchro : SynchronousConnectService
    {
        /// <summary>
        /// Id of the service.
        /// </summary>
        private const string BeforeConnectedModeService = "BeforeConnectedMode";

        /// <summary>
        /// This device brick.
        /// </summary>
        private readonly IDeviceBrick _systemDeviceBrick;

        public BeforeSynchro(ArchitectureLayer.Services.IServiceOwner serviceOwner) : base(BeforeConnectedModeService, serviceOwner, BeforeConnectedModeService)
        {
            // Null when the owner is not a SystemDeviceBrick. This class never reads it.
            _systemDeviceBrick = serviceOwner as SystemDeviceBrick;
        }

        /// <summary>
        /// Normally returns exactly one bool, which is false when the device returns nothing. An
        /// empty array is returned only when an exception is thrown, for example when devResult[0]
        /// is null or not a bool.
        /// </summary>
        protected override object[] DoExecute(params object[] arguments)
        {
            object[] result = new object[0];

            try
            {
                bool forceDisconnect = false;
                object[] devResult = DoExecuteOnDevice(arguments);
                if (devResult != null && devResult.Length > 0)
                {
                    forceDisconnect = (bool)devResult[0];
                }

                result = new object[] { forceDisconnect };
            }
            catch (Exception)
            {
            }

            return result;
        }
    }
}
