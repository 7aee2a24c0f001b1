using ArchitectureLayer.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Diagnostics.CodeAnalysis;

namespace AtsBasicParameterManager
{
    /// <summary>
    /// Base for the brick's handlers. It caches lookups of architecture elements by their kernel
    /// id, so each element is looked up once for each handler instance.
    /// </summary>
    public class BaseHandler : IDisposable
    {

        /// <summary>
        /// the architecture kernel.
        /// </summary>
        public readonly IKernel Kernel;
        #region Private Member Variables

        /// <summary>
        /// Flag indicating whether the handler has already been disposed.
        /// </summary>
        private bool disposed;

        /// <summary>
        /// The lazily cached fields below are never reset, so an element replaced in the kernel
        /// after the first lookup is not seen again.
        /// </summary>
        private IParametersManagerPort sysExtraDataPmPort;
        private IParametersManagerPort sysDevicePmPort;
        private ParametersManagerBrick extraDataPm;
        private ISystemDevice systemDevice;
        private IDeviceBrick _dtmDeviceBrick;
        private FunctionsManagerBrick _functionManager;

        #region Constructors

        /// <summary>
        /// Creates a new instance of BaseHandler.
        /// </summary>
        /// <param name="pmBrick">ParametersManagerBrick</param>
        protected BaseHandler(ParametersManagerBrick pmBrick)
        {
            this.PmBrickInstance = pmBrick;
            // The brick's kernel is read at construction, so a null brick throws here.
            this.Kernel = PmBrickInstance.Kernel;
        }

        #endregion //Constructors

        #endregion //Private Member Variables

        #region Protected Member Variables

        /// <summary>
        /// The Object/Instance of ParametersManagerBrick class
        /// contails Parameter Configuration Reference.
        /// </summary>
        protected ParametersManagerBrick PmBrickInstance;

        #endregion //Protected Member Variables

        #region public point

        /// <summary>
        /// Initializes common data members used by all handlers
        /// </summary>
        public virtual void InitializeHandler()
        {
        }

        /// <summary>
        /// Releases the handler
        /// </summary>
        public virtual void ReleaseHandler()
        {
        }

        /// <summary>
        /// Performs application-defined tasks associated with freeing, releasing, or resetting unmanaged resources.
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            // No finalizer is declared here, but the call stops any finalizer a derived class
            // adds.
            GC.SuppressFinalize(this);
        }


        /// <summary>
        /// Gets the system device
        /// </summary>
        /// <returns>ISystemDevice.</returns>
        public ISystemDevice GetSystemDevice()
        {
            // A failed lookup or failed cast leaves the field null, so the lookup is retried on
            // the next call.
            return systemDevice ??
                    (systemDevice = Kernel.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") as ISystemDevice);
        }

        /// <summary>
        /// Gets the device parameter manager port
        /// </summary>
        /// <returns></returns>
        public IParametersManagerPort GetSystemDeviceParameterManagerPort()
        {
            if (null == sysDevicePmPort)
            {
                var sysDev = GetSystemDevice();
                // Returns null when no system device is found, and then tries again on the next
                // call.
                sysDevicePmPort = ((IDeviceBrick)sysDev)?.ParametersManager;
            }

            return sysDevicePmPort;
        }
        /// <summary>
		/// Gets the extra data parameter manager port
		/// </summary>
		/// <returns></returns>
		internal IParametersManagerPort GetExtraDataParameterManagerPort()
        {
            if (null == sysExtraDataPmPort)
            {
                var sysDev = GetSystemDevice();
                // Returns null when no system device is found, and then tries again on the next
                // call.
                sysExtraDataPmPort = ((IDeviceBrick)sysDev)?.ExtraDataParametersManager;
            }

            return sysExtraDataPmPort;
        }
        /// <summary>
		/// Get the extraData parameters manager brick
		/// </summary>
		/// <returns></returns>
		public ParametersManagerBrick GetExtraDataPmBrick()
        {
            // A null result is not cached, so a failed lookup is retried on each call.
            return extraDataPm ??
                    (extraDataPm = Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel"));
        }

        /// <summary>
        /// Gets <see cref="FunctionsManagerBrick"/>
        /// </summary>
        /// <returns></returns>
        public FunctionsManagerBrick GetFunctionsManagerBrick()
        {
            // A null result is not cached, so a failed lookup is retried on each call.
            return _functionManager ??
                    (_functionManager = Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(Kernel.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions"));
        }
        /// <summary>
        /// Gets the device brick.
        /// </summary>
        /// <returns></returns>
        public IDeviceBrick GetDtmDeviceBrick()
        {
            // Looked up under a fixed id in this brick's kernel domain. A null result is retried
            // on each call.
            return _dtmDeviceBrick ??
                    (_dtmDeviceBrick = Kernel.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId + "#DEV#Drive#DeviceModule.DD.Device"));
        }
        /// <summary>
		/// Gets the parameters manager brick
		/// </summary>
		/// <returns></returns>
		public ParametersManagerBrick GetParametersManagerBrick()
        {
            return PmBrickInstance;
        }
        #endregion
        #region Virtual Protected Methods
        /// <summary>
        /// To Dispose the managed and unmanaged resources
        /// </summary>
        /// <param name="disposing"></param>
        protected virtual void Dispose(bool disposing)
        {
            // Only records disposal. No resources are freed here, so derived classes must release
            // their own.
            if (!disposed)
            {
                disposed = true;
            }
        }

        #endregion //Virtual Protected Methods


    }
}
