/*
 * Resolves and caches device, parameter-manager and function elements from the kernel, which it
 * reaches through the brick given to the constructor. Each lookup getter appends a fixed path to
 * the kernel's DomainId, keeps a non-null result in a private field, and catches every exception.
 * On a failed first lookup it returns null. GetExtraDataParameterManagerPort and
 * GetSystemDeviceParameterManagerPort go through GetSystemDevice rather than the kernel.
 * ReleaseHandler clears these caches so that the next Get call resolves them again.
 */
using System;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Model;
using ArchitectureLayer.Architecture;
using RENLAVO.SysDev.Architecture;
using RENLAVO.FM.Architecture;
using CommonDtmInterfaces;

namespace CommonDtmComponent
{
    /// <summary>
    /// Derived handlers inherit these lookups. InitializeHandler here does nothing, and both it and
    /// ReleaseHandler are virtual hooks.
    /// </summary>
    public abstract class BaseHandler : IBaseHandler
    {
        private bool disposed;
        private readonly IKernel _kernelInstance;
        private IParametersManagerPort _sysExtraDataPmPort = null;
        private IParametersManagerPort _sysDevicePmPort = null;
        private ParametersManagerBrick _extraDataPm = null;
        private ISystemDevice _systemDevice = null;
        private IDeviceBrick _dtmDeviceBrick = null;
        private FunctionsManagerBrick _functionManager;
        private readonly ParametersManagerBrick _pmBrickInstance;

        protected BaseHandler(IDtmParameterManagerBrick pmBrick)
        {
            // The brick is kept only if it is a ParametersManagerBrick. Any other implementation
            // leaves both the brick and the kernel null, and then every kernel lookup below
            // returns null.
            _pmBrickInstance = pmBrick as ParametersManagerBrick;
            _kernelInstance = _pmBrickInstance?.Kernel;
        }

        public IKernel KernelInstance
        {
            get { return _kernelInstance; }
        }

        public IDeviceBrick GetDtmDeviceBrick()
        {
            try
            {
                if (_dtmDeviceBrick == null)
                {
                    // The null-conditional skips the rest of the chain, including building the
                    // path argument, so a null kernel gives null with no exception. A null result
                    // is not cached, so the next call looks it up again.
                    _dtmDeviceBrick = KernelInstance?.ElementsProvider.GetElement<DeviceBrick>(KernelInstance.DomainId + "#DEV#Drive#DeviceModule.DD.Device");
                }
            }
            catch (Exception) { }
            return _dtmDeviceBrick;
        }

        public IParametersManagerPort GetExtraDataParameterManagerPort()
        {
            try
            {
                if (_sysExtraDataPmPort == null)
                {
                    ISystemDevice sysDevice = GetSystemDevice();
                    // If the system device is not an IDeviceBrick, the explicit cast throws and
                    // the catch leaves the port null. A null device passes through the cast and ?.
                    // then gives null.
                    _sysExtraDataPmPort = ((IDeviceBrick)sysDevice)?.ExtraDataParametersManager;
                }
            }
            catch (Exception) { }
            return _sysExtraDataPmPort;
        }

        public ParametersManagerBrick GetExtraDataPmBrick()
        {
            try
            {
                if (_extraDataPm == null)
                {
                    // KernelInstance is dereferenced without ?. here, so a null kernel throws
                    // inside the try and the method returns null.
                    _extraDataPm = KernelInstance.ElementsProvider.GetElement<ParametersManagerBrick>(KernelInstance.DomainId + "#SystemDeviceModule#SystemDeviceModule.CD.ExtraData.ParameterModel");
                }
            }
            catch (Exception) { }
            return _extraDataPm;
        }

        public FunctionsManagerBrick GetFunctionsManagerBrick()
        {
            try
            {
                if (_functionManager == null)
                {
                    _functionManager = KernelInstance.ElementsProvider.GetElement<FunctionsManagerBrick>(KernelInstance.DomainId + "#FunctionModule#FunctionModule.DD.UserFunctions");
                }
            }
            catch (Exception) { }
            return _functionManager;
        }

        public ParametersManagerBrick GetParametersManagerBrick()
        {
            // This is the brick captured by the constructor, and ReleaseHandler does not clear it.
            return _pmBrickInstance;
        }

        public ISystemDevice GetSystemDevice()
        {
            try
            {
                if (_systemDevice == null)
                {
                    // The element is fetched as DeviceBrick but kept only if it also implements
                    // ISystemDevice. Otherwise the field stays null and each call repeats the
                    // lookup.
                    if (KernelInstance.ElementsProvider.GetElement<DeviceBrick>(KernelInstance.DomainId + "#SystemDeviceModule#SystemDeviceModule.DD.SystemDevice") is ISystemDevice sysDevice)
                    {
                        _systemDevice = sysDevice;
                    }
                }
            }
            catch (Exception) { }
            return _systemDevice;
        }

        public IParametersManagerPort GetSystemDeviceParameterManagerPort()
        {
            try
            {
                if (_sysDevicePmPort == null)
                {
                    // Calling GetSystemDevice also fills its cache. The port is read only when
                    // that device is also an IDeviceBrick.
                    if (GetSystemDevice() is IDeviceBrick sysDevice)
                    {
                        _sysDevicePmPort = sysDevice.ParametersManager;
                    }
                }
            }
            catch (Exception) { }
            return _sysDevicePmPort;
        }

        public virtual void InitializeHandler() { }

        public virtual void ReleaseHandler()
        {
            // The readonly kernel and brick fields are not touched, so the lookups work again
            // after a release.
            _sysExtraDataPmPort = null;
            _systemDevice = null;
            _sysDevicePmPort = null;
            _extraDataPm = null;
            _functionManager = null;
            _dtmDeviceBrick = null;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Only the first call sets the flag. Later calls find it set and do nothing.
            if (!disposed)
            {
                disposed = true;
            }
        }
    }
}
