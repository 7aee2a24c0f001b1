using System.Collections.Generic;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Services;
using GUIManager.Architecture;
using ParametersManager.Architecture;
using RENLAVO.FM.Architecture;
using RENLAVO.ProtMgr.Architecture;

namespace RENLAVO.SysDev.Architecture
{
    /// <summary>
    /// A device brick: the owner of a device's services, bound to the parameters managers, the
    /// protocols manager, the functions provider and the GUI manager of its module. A device of
    /// the module "DEV#Drive" is the sub-device "Drive" of the system device; one of the module
    /// "DEV#Drive$DEV#OB1" is the sub-device "OB1" of the device of "DEV#Drive". A device joins its
    /// parent when it initializes and leaves it when it is released.
    /// </summary>
    public class DeviceBrick : Brick, IDeviceBrick
    {
        private const string DeviceModulePrefix = "DEV#";
        private const char SubDeviceSeparator = '$';
        private const string ScopeAcquisitionPath = "MDL#ExtraDataPM|CFG#ScopeAcquisition";

        [ConsumedPort("ParametersManager", InitializationRequired.No)]
        public IParametersManagerPort parametersManager;

        [ConsumedPort("ExtraDataParametersManager", InitializationRequired.No)]
        public IParametersManagerPort extraDataParametersManager;

        [ConsumedPort("ProtocolsManager", InitializationRequired.No)]
        public IProtocolsManagerPort protocolsManager;

        [ConsumedPort("FunctionsProvider", InitializationRequired.No)]
        public IFunctionsProvider functionManager;

        [ConsumedPort("GUIManagerPort", InitializationRequired.No)]
        public IGUIManagerPort guiManager;

        private readonly Dictionary<string, IDeviceBrick> subDevices = new Dictionary<string, IDeviceBrick>();

        public string DeviceId
        {
            get
            {
                string module = ModuleId ?? string.Empty;
                int start = module.LastIndexOf(SubDeviceSeparator) + 1;
                string device = module.Substring(start);
                return device.StartsWith(DeviceModulePrefix) ? device.Substring(DeviceModulePrefix.Length) : device;
            }
        }

        public IParametersManagerPort ParametersManager
        {
            get { return parametersManager; }
        }

        public IParametersManagerPort ExtraDataParametersManager
        {
            get { return extraDataParametersManager; }
        }

        public IProtocolsManagerPort ProtocolsManager
        {
            get { return protocolsManager; }
        }

        /// <summary>Another name of ProtocolsManager.</summary>
        public IProtocolsManagerPort ProtocolManager
        {
            get { return protocolsManager; }
        }

        public IFunctionsProvider FunctionManager
        {
            get { return functionManager; }
        }

        IFunctionsProvider IDeviceBrick.functionManager
        {
            get { return functionManager; }
        }

        public IDeviceBrick ParentDevice { get; private set; }

        public Dictionary<string, IDeviceBrick> SubDevices
        {
            get { return subDevices; }
        }

        /// <summary>Whether the device's changes are reported to the frame.</summary>
        public bool NotifyFDTEnabled { get; set; } = true;

        /// <summary>Whether the device supports the oscilloscope: its extra data model holds the scope acquisition.</summary>
        public bool ScopeSupported
        {
            get { return extraDataParametersManager?.GetElement(ScopeAcquisitionPath) != null; }
        }

        /// <summary>Set while the user switches between the standard and the expert mode.</summary>
        public bool ModeChangingBetweenStandardAndExpert { get; set; }

        public IDeviceBrick GetRootDevice()
        {
            IDeviceBrick root = this;
            while (root.ParentDevice != null)
            {
                root = root.ParentDevice;
            }
            return root;
        }

        /// <summary>
        /// The device this one is under: the device of the module before the last "$", or, for a
        /// module without one, the system device.
        /// </summary>
        protected virtual DeviceBrick FindParentDevice()
        {
            string module = ModuleId ?? string.Empty;
            int separator = module.LastIndexOf(SubDeviceSeparator);
            IEnumerable<DeviceBrick> devices = kernel.ElementsProvider.GetElements<DeviceBrick>().Where(d => d != this);
            return separator < 0
                ? devices.OfType<SystemDeviceBrick>().FirstOrDefault()
                : devices.FirstOrDefault(d => d.ModuleId == module.Substring(0, separator));
        }

        #region Services

        public bool SynchronousServiceExists(string serviceId)
        {
            return kernel.ServicesManager.SynchronousServiceRegistered(serviceId, this);
        }

        public bool AsynchronousServiceExists(string serviceId)
        {
            return kernel.ServicesManager.AsynchronousServiceRegistered(serviceId, this);
        }

        public bool InitSynchronousDeviceService(string serviceId, params object[] arguments)
        {
            return kernel.ServicesManager.InitInternalService(serviceId, this, arguments);
        }

        public object[] ExecuteSynchronousDeviceService(string serviceId, params object[] arguments)
        {
            return kernel.ServicesManager.ExecuteInternalService(serviceId, this, arguments);
        }

        /// <summary>Ends the executions opened by InitSynchronousDeviceService; false when the device has no such service.</summary>
        public bool EndSynchronousDeviceService(string serviceId, params object[] arguments)
        {
            if (!SynchronousServiceExists(serviceId))
            {
                return false;
            }
            kernel.ServicesManager.EndInternalService(serviceId, this, arguments);
            return true;
        }

        public bool ExecuteAsynchronousDeviceService(string serviceId, IAsynchronousServiceLauncher launcher, params object[] arguments)
        {
            return kernel.ServicesManager.Start(serviceId, this, launcher, arguments);
        }

        /// <summary>Stops the runs of an asynchronous service of the device; false when the device has no such service.</summary>
        public bool StopAsynchronousDeviceService(string serviceId)
        {
            if (!AsynchronousServiceExists(serviceId))
            {
                return false;
            }
            kernel.ServicesManager.Stop(serviceId);
            return true;
        }

        #endregion

        #region Brick

        protected override void Loading(XmlDocument architectureElementConfiguration)
        {
        }

        protected override void OnLoadContext(XmlElement elementContext)
        {
        }

        /// <summary>Joins the parent device, when there is one, under this device's id.</summary>
        protected override void Initializing()
        {
            DeviceBrick parent = FindParentDevice();
            if (parent != null)
            {
                ParentDevice = parent;
                parent.subDevices[DeviceId] = this;
            }
        }

        protected override void LoadingData(XmlElement dataElement)
        {
        }

        protected override void Saving(XmlElement savedDataElement)
        {
        }

        /// <summary>Leaves the parent device.</summary>
        protected override void Releasing()
        {
            DeviceBrick parent = ParentDevice as DeviceBrick;
            if (parent != null && parent.subDevices.ContainsKey(DeviceId) && parent.subDevices[DeviceId] == this)
            {
                parent.subDevices.Remove(DeviceId);
            }
            ParentDevice = null;
        }

        protected override void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort)
        {
        }

        protected override void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort)
        {
        }

        protected override void DomainInformationsListChanged(string domainId, List<string> addedInformations, List<string> removedInformations)
        {
        }

        protected override void RemoteDomainAdded(string addedRemoteDomainId, List<string> addedRemoteDomainInformationsList)
        {
        }

        protected override void RemoteDomainRemoved(string removedRemoteDomainId)
        {
        }

        public override void BeforeRelease()
        {
        }

        public override void Start()
        {
        }

        public override void Stop()
        {
        }

        #endregion
    }
}
