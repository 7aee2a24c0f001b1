#region Using Directives

using System;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using ATS48PlusDtmModel;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;

#endregion


namespace Ats48PlusParameterManager
{
    /// <summary>
    /// Base class to encapsulate the common functionality of all PM Handler classes
    /// </summary>
    public abstract class BaseHandler : IDisposable
    {
        #region Members

        /// <summary>
        /// Set once by Dispose. No resources are freed here.
        /// </summary>
        private bool disposed;

        private IParametersManagerPort sysExtraDataPmPort;
        private IParametersManagerPort sysDevicePmPort;
        private ParametersManagerBrick extraDataPm;
        private ISystemDevice systemDevice;
        private IDeviceBrick _dtmDeviceBrick;
        private FunctionsManagerBrick _functionManager;
        /// <summary>
        /// Kernel is read from this brick in the constructor, so a null brick throws there.
        /// </summary>
        protected ParametersManagerBrick PmBrickInstance;
        public readonly IKernel Kernel;

        #endregion

        #region Constructor

        /// <summary>
        /// Base Constructor of the handler class accepts the Parameter Manager object
        /// </summary>
        /// <param name="pmBrick">Instance of the Parameter Manager brick</param>
        protected BaseHandler(ParametersManagerBrick pmBrick)
        {
            PmBrickInstance = pmBrick;
            Kernel = PmBrickInstance.Kernel;
        }
        #endregion

        #region IDispose Implementation

        /// <summary>
        /// Dispose method to release all the resources
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose method with boolean flag to indetify which resource to release
        /// </summary>
        /// <param name="disposing">boolean flag to indicate to dispose</param>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposed)
            {
                disposed = true;
            }
        }
        #endregion

        #region Virtual Methods
        /// <summary>
        /// Initializes the handler, this will be called before loading the data
        /// </summary>
        public virtual void InitializeHandler()
        {
        }

        /// <summary>
        /// Releases the all the functionalities of the handler before closing the dtm
        /// </summary>
        public virtual void ReleaseHandler()
        {
        }
        #endregion

        #region Public Operations
       

        /// <summary>
        /// Retrieves the parameter manager port of the dd.extradata module
        /// </summary>
        /// <returns> Parameter manager port of the ExtrData Module </returns>
        internal IParametersManagerPort GetExtraDataParameterManagerPort()
        {
            // Cached after the first non-null result. A null result is retried on the next call.
            if (sysExtraDataPmPort == null)
            {
                ISystemDevice systemDevice = GetSystemDevice();
                // If the lookup returns an element that does not implement ISystemDevice, the
                // as-cast gives null, so the port is null.
                sysExtraDataPmPort = ((IDeviceBrick)systemDevice)?.ExtraDataParametersManager;
            }
            return sysExtraDataPmPort;
        }

        /// <summary>
        /// Retrieves the instance of ISystemDevice
        /// </summary>
        /// <returns> Instance of the SystemDevice Brick </returns>
        public ISystemDevice GetSystemDevice()
        {
            // Lazy lookup keyed by domain id. A failed lookup is not cached and is retried.
            return systemDevice ?? (systemDevice = Kernel.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") as ISystemDevice);
        }

        /// <summary>
        /// Retrieves the parameter manager port of the dd.systemdevice module
        /// </summary>
        /// <returns> Parameter manager port of the SystemDevice Module </returns>
        public IParametersManagerPort GetSystemDeviceParameterManagerPort()
        {
            if (sysDevicePmPort == null)
            {
                ISystemDevice systemDevice = GetSystemDevice();
                sysDevicePmPort = ((IDeviceBrick)systemDevice)?.ParametersManager;
            }
            return sysDevicePmPort;
        }
        /// <summary>
        /// Retrieves hmi data
        /// </summary>
        /// <returns>hmi display data brick instance</returns>
        public ParametersManagerBrick GetExtraDataPmBrick()
        {
            // The element id is the domain id followed by fixed module path segments, all
            // concatenated.
            return extraDataPm ?? (extraDataPm = Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(Kernel.DomainId
                                                                                           + "#SystemDeviceModule"
                                                                                           + "#SystemDeviceModule.CD.ExtraData"
                                                                                           + ".ParameterModel"));
        }

        /// <summary>
        /// Gets the Function manager brick instance
        /// </summary>
        /// <returns>Function manager brick</returns>
        public FunctionsManagerBrick GetFunctionsManagerBrick()
        {
            return _functionManager ?? (_functionManager = Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(Kernel.DomainId
                                                                                           + "#FunctionModule"
                                                                                           + "#FunctionModule.DD.UserFunctions"));
            
        }

        /// <summary>
        /// Gets the Dtm device brick instance
        /// </summary>
        /// <returns>Dtm device brick</returns>
        public IDeviceBrick GetDtmDeviceBrick()
        {
            return _dtmDeviceBrick ?? (_dtmDeviceBrick = Kernel.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId
                                                                                           + "#DEV#Drive"
                                                                                           + "#DeviceModule.DD.Device"));
        }
        #endregion

        #region Internal Operations

        /// <summary>
        /// Returns the brick passed to the constructor, uncast.
        /// </summary>
        public ParametersManagerBrick GetParametersManagerBrick()
        {
            return PmBrickInstance;
        }
        #endregion
    }
}
