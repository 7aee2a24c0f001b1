using System.Collections.Generic;
using ArchitectureLayer.Services;
using ParametersManager.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.ProtMgr.Architecture;

namespace RENLAVO.SysDev.Architecture
{
    /// <summary>
    /// A device of the system: its parameters, its link, its functions, the services it owns and
    /// its place in the devices tree (the system device at the root).
    /// </summary>
    public interface IDeviceBrick : IServiceOwner
    {
        /// <summary>Id of the device under its parent, e.g. "Drive" for the module DEV#Drive.</summary>
        string DeviceId { get; }

        IParametersManagerPort ParametersManager { get; }

        IParametersManagerPort ExtraDataParametersManager { get; }

        IProtocolsManagerPort ProtocolsManager { get; }

        IProtocolsManagerPort ProtocolManager { get; }

        IFunctionsProvider FunctionManager { get; }

        /// <summary>Another name of FunctionManager.</summary>
        IFunctionsProvider functionManager { get; }

        IDeviceBrick ParentDevice { get; }

        /// <summary>The devices under this one, by device id.</summary>
        Dictionary<string, IDeviceBrick> SubDevices { get; }

        bool NotifyFDTEnabled { get; set; }

        /// <summary>Whether the device supports the oscilloscope.</summary>
        bool ScopeSupported { get; }

        IDeviceBrick GetRootDevice();

        bool SynchronousServiceExists(string serviceId);

        bool AsynchronousServiceExists(string serviceId);

        bool InitSynchronousDeviceService(string serviceId, params object[] arguments);

        object[] ExecuteSynchronousDeviceService(string serviceId, params object[] arguments);

        bool EndSynchronousDeviceService(string serviceId, params object[] arguments);

        bool ExecuteAsynchronousDeviceService(string serviceId, IAsynchronousServiceLauncher launcher, params object[] arguments);

        bool StopAsynchronousDeviceService(string serviceId);
    }
}
