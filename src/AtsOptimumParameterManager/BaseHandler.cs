/*
 * Base class for the handlers a parameters manager brick owns. It holds the brick and its kernel,
 * and resolves other kernel elements by identifier on first use, caching each result in a field.
 * The system device, its parameter and extra-data ports, the extra-data parameters brick, the user
 * functions brick and the device brick are each looked up through Kernel.ElementsProvider, with
 * the kernel's DomainId as a prefix. Subclasses override InitializeHandler and ReleaseHandler,
 * which are empty here.
 */
using System;
using ArchitectureLayer.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;
using ParametersManager.Architecture;

namespace AtsOptimumParameterManager
{
    public class BaseHandler : IDisposable
    {
        #region Variable Declaration

        private bool disposed;

        /// <summary>
        /// Read from the brick in the constructor, so passing a null brick makes construction
        /// throw.
        /// </summary>
        public readonly IKernel Kernel;

        protected ParametersManagerBrick PmBrickInstance;

        private IParametersManagerPort sysExtraDataPmPort;

        private IParametersManagerPort sysDevicePmPort;

        private ParametersManagerBrick extraDataPm;

	    private ISystemDevice systemDevice;
		
        private IDeviceBrick _dtmDeviceBrick;

	    private FunctionsManagerBrick _functionManager;

        #endregion

        #region Constructor

        protected BaseHandler(ParametersManagerBrick pmBrick)
        {
            PmBrickInstance = pmBrick;
            Kernel = PmBrickInstance.Kernel;
        }

        #endregion

        #region Public Methodss

        public virtual void InitializeHandler()
        {
        }

        public virtual void ReleaseHandler()
        {
        }

        public void Dispose()
		{            
			Dispose(true);
			GC.SuppressFinalize(this);
        }

		/// <summary>
		/// A null result is stored as null, so a later call retries the lookup. A found element
		/// that is not an ISystemDevice also yields null.
		/// </summary>
		public ISystemDevice GetSystemDevice()
		{
		    return systemDevice ??
		           (systemDevice =
		               Kernel.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId +
		                   "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") as ISystemDevice);
		}

        public IParametersManagerPort GetSystemDeviceParameterManagerPort()
        {
            // The port is cached only once it is found. If the system device is missing or not an
            // IDeviceBrick, null is returned and the lookup repeats next time.
            if (null == sysDevicePmPort)
            {
                ISystemDevice sysDevice = GetSystemDevice();
                sysDevicePmPort = (sysDevice as IDeviceBrick)?.ParametersManager;
            }
            return sysDevicePmPort;
        }

        public ParametersManagerBrick GetExtraDataPmBrick()
        {
            // The key is DomainId followed by a fixed suffix. For example, with a DomainId of "D1"
            // the lookup key is
            // "D1#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel".
            return extraDataPm ??
                    (extraDataPm =
                        Kernel.ElementsProvider.GetElement<ParametersManagerBrick>(Kernel.DomainId +
                                                                                   "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel"));
        }

        public FunctionsManagerBrick GetFunctionsManagerBrick()
        {
            return _functionManager ?? (_functionManager = Kernel.ElementsProvider.GetElement<FunctionsManagerBrick>(Kernel.DomainId +"#FunctionModule#FunctionModule.DD.UserFunctions"));            
        }

        public IDeviceBrick GetDtmDeviceBrick()
        {
            return _dtmDeviceBrick ?? (_dtmDeviceBrick =Kernel.ElementsProvider.GetElement<DeviceBrick>(Kernel.DomainId +"#DEV#Drive#DeviceModule.DD.Device"));
        }

		public ParametersManagerBrick GetParametersManagerBrick()
		{
			return PmBrickInstance;
		}

        #endregion

        #region Protected Methods

		/// <summary>
		/// Only marks the instance disposed; no resources are freed here. A second call finds
		/// disposed already set and does nothing.
		/// </summary>
		protected virtual void Dispose(bool disposing)
		{            
			if (!disposed)
			{                  
			    disposed = true;
			}
		}

        #endregion

        #region Internal Methodss

        /// <summary>
        /// Same lazy pattern as the system device port, but reads ExtraDataParametersManager. A
        /// null result is not remembered.
        /// </summary>
        internal IParametersManagerPort GetExtraDataParameterManagerPort()
        {
            if (null == sysExtraDataPmPort)
            {
                ISystemDevice sysDevice = GetSystemDevice();
                sysExtraDataPmPort = (sysDevice as IDeviceBrick)?.ExtraDataParametersManager;
            }
            return sysExtraDataPmPort;
        }

        #endregion
    }
}
