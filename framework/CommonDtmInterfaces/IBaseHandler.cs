using System;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmInterfaces
{
    /// <summary>
    /// A handler that reaches the kernel elements of its DTM: the device, the system device, their
    /// parameters managers and the functions manager. A lookup that fails gives null.
    /// </summary>
    public interface IBaseHandler : IHandler, IDisposable
    {
        IKernel KernelInstance { get; }

        IDeviceBrick GetDtmDeviceBrick();

        IParametersManagerPort GetExtraDataParameterManagerPort();

        ParametersManagerBrick GetExtraDataPmBrick();

        FunctionsManagerBrick GetFunctionsManagerBrick();

        ParametersManagerBrick GetParametersManagerBrick();

        ISystemDevice GetSystemDevice();

        IParametersManagerPort GetSystemDeviceParameterManagerPort();
    }
}
