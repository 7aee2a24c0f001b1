using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Kernel;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Configurations;
using RENLAVO.SysDev.System;

namespace RENLAVO.SysDev.Architecture
{
    /// <summary>
    /// The system device: the root of the devices tree and the owner of the system services. Its
    /// applicative states are attributes of its extra data parameters model.
    /// The topology is edited in the configuration MDL#Topology|CFG#System_Temp of its parameters
    /// model: each device is a configuration CFG#Id_Temp under its parent's, whose attribute
    /// DeviceModuleToLoad names the module folder of the device (e.g. "data\Drive.V1", which holds
    /// a modules.config.xml). ApplyTopology loads each named module as the device's module
    /// (DEV#Drive, DEV#Drive$DEV#OB1 ...) and unloads the modules of the devices that left.
    /// </summary>
    public class SystemDeviceBrick : DeviceBrick, ISystemDevice
    {
        private const string SynchronizedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#Synchronized|ATB#value";
        private const string TopologyCreatedPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#TopologyCreated";
        private const string IsPS3FdtPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|ATB#IsPS3Fdt";
        private const string Synchronized = "YES";

        private const string EditedTopologyPath = "MDL#Topology|CFG#System_Temp";
        private const string DeviceModuleToLoadAttribute = "|ATB#DeviceModuleToLoad";
        private const string EditedConfigurationSuffix = "_Temp";
        private const string AppliedConfigurationSuffix = "_Current";
        private const string DeviceModulePrefix = "DEV#";
        private const string ModulesConfigurationFile = "modules.config.xml";
        private const string TopologyServiceId = "TopologyService";

        private const string ConversionModuleId = "DeviceConversionModule";
        private const string ConversionModulePath = @"data\DeviceConversionModule";

        /// <summary>The devices of the applied topology: module id, module folder.</summary>
        private readonly Dictionary<string, string> topologyDevices = new Dictionary<string, string>();

        private bool editingNewTopology;

        /// <summary>The devices of a saved DTM's topology (module id, module folder) and the saved data they load with, until the DTM starts.</summary>
        private Dictionary<string, string> savedDevices;
        private XmlDocument savedData;

        /// <summary>The parameters manager of the device conversion module, while it is loaded.</summary>
        public IParametersManagerPort deviceConversionPMPort;

        /// <summary>Raised when ApplyTopology has loaded the devices of the topology.</summary>
        public event TopologyApplied TopologyApplied;

        /// <summary>Whether the DTM is connected to the device and its data are synchronized.</summary>
        public bool IsInSynchroMode
        {
            get { return ExtraDataParametersManager.GetAttribute(SynchronizedPath).AsString() == Synchronized; }
        }

        /// <summary>Whether the topology of the devices has been created.</summary>
        public bool TopologyCreated
        {
            get { return ExtraDataParametersManager.GetAttribute(TopologyCreatedPath).AsBoolean(); }
        }

        /// <summary>Whether a topology has been applied since the system device was loaded.</summary>
        public bool IsTopologyInitialized { get; private set; }

        /// <summary>Set while the models of the devices load the labels of another language.</summary>
        public bool IsLoadingTranslations { get; set; }

        /// <summary>Whether the DTM runs in the product's own FDT frame.</summary>
        public bool IsPS3FDT()
        {
            IAttribute isPS3Fdt = ExtraDataParametersManager?.GetAttribute(IsPS3FdtPath);
            return isPS3Fdt != null && isPS3Fdt.AsBoolean();
        }

        /// <summary>The functions the user could start are suspended during a transfer, and restored after it.</summary>
        public void ChangeUserActionsStateDuringTransfer(bool transferInProgress)
        {
            if (transferInProgress)
            {
                functionManager?.SuspendAllFunctions();
            }
            else
            {
                functionManager?.RestoreAllFunctions();
            }
        }

        /// <summary>The system device is under no other device.</summary>
        protected override DeviceBrick FindParentDevice()
        {
            return null;
        }

        #region Topology

        /// <summary>
        /// Opens an edit of the topology: a new topology replaces every device when it is applied,
        /// while an edited one keeps the devices whose module did not change.
        /// </summary>
        public void PrepareForEditTopology(bool newTopology)
        {
            editingNewTopology = newTopology;
        }

        /// <summary>
        /// Unloads the devices that left the edited topology (or all of them for a new topology)
        /// and loads the ones that joined it, as UpdateTopology does.
        /// </summary>
        public void ApplyTopology(bool notifyTopologyApplied)
        {
            Configuration edited = parametersManager?.GetElement(EditedTopologyPath) as Configuration;
            Dictionary<string, string> devices = new Dictionary<string, string>();
            ReadTopologyDevices(edited, string.Empty, devices);

            Dictionary<string, string> devicesToBeUnloaded = topologyDevices
                .Where(d => editingNewTopology || !devices.ContainsKey(d.Key) || devices[d.Key] != d.Value)
                .ToDictionary(d => d.Key, d => d.Value);
            Dictionary<string, string> devicesToBeLoaded = devices
                .Where(d => !topologyDevices.ContainsKey(d.Key) || devicesToBeUnloaded.ContainsKey(d.Key))
                .ToDictionary(d => d.Key, d => d.Value);
            UpdateTopology(edited, devicesToBeUnloaded, devicesToBeLoaded, notifyTopologyApplied, null);
        }

        /// <summary>
        /// Unloads and loads the devices (with the saved data given), telling the TopologyService before
        /// and after, the edited topology's values (when one is given) becoming the applied one's in
        /// between; then marks the topology created and, when asked, raises TopologyApplied.
        /// </summary>
        private void UpdateTopology(Configuration edited, Dictionary<string, string> devicesToBeUnloaded, Dictionary<string, string> devicesToBeLoaded, bool notifyTopologyApplied, XmlDocument data)
        {
            NotifyTopologyService(TopologyServiceType.BeforeTopologyUpdate, devicesToBeUnloaded, devicesToBeLoaded);
            ApplyEditedValues(edited);
            foreach (string moduleId in devicesToBeUnloaded.Keys.OrderByDescending(Depth))
            {
                ((ArchitectureKernel)kernel).UnloadModule(moduleId);
                topologyDevices.Remove(moduleId);
            }
            foreach (KeyValuePair<string, string> device in devicesToBeLoaded.OrderBy(d => Depth(d.Key)))
            {
                LoadModule(device.Key, device.Value, data);
                topologyDevices[device.Key] = device.Value;
            }
            NotifyTopologyService(TopologyServiceType.AfterTopologyUpdate, devicesToBeUnloaded, devicesToBeLoaded);

            editingNewTopology = false;
            ExtraDataParametersManager?.GetAttribute(TopologyCreatedPath)?.ChangeFrom(this, true, true);
            IsTopologyInitialized = true;
            if (notifyTopologyApplied)
            {
                TopologyApplied?.Invoke();
            }
        }

        /// <summary>Adds the devices under a configuration of the edited topology: module id, first module named.</summary>
        private void ReadTopologyDevices(Configuration configuration, string parentModuleId, Dictionary<string, string> devices)
        {
            if (configuration == null)
            {
                return;
            }
            foreach (IConfiguration device in configuration.GetSubConfigurations())
            {
                string deviceId = device.Id.EndsWith(EditedConfigurationSuffix) ? device.Id.Substring(0, device.Id.Length - EditedConfigurationSuffix.Length) : device.Id;
                string moduleId = (parentModuleId.Length == 0 ? string.Empty : parentModuleId + "$") + DeviceModulePrefix + deviceId;
                ListOfStringsAttribute modules = parametersManager.GetAttribute(device.Path + DeviceModuleToLoadAttribute) as ListOfStringsAttribute;
                string module = modules?.Values.FirstOrDefault();
                if (module != null)
                {
                    devices[moduleId] = module;
                }
                ReadTopologyDevices(device as Configuration, module != null ? moduleId : parentModuleId, devices);
            }
        }

        /// <summary>
        /// The edited topology becomes the applied one: each attribute under a configuration of the
        /// edited topology gives its value to the attribute of the same path under
        /// MDL#Topology|CFG#System_Current (CFG#Id_Current for CFG#Id_Temp) that the model holds.
        /// </summary>
        private void ApplyEditedValues(Configuration configuration)
        {
            if (configuration == null)
            {
                return;
            }
            foreach (IAttribute edited in configuration.GetAttributes().Concat(configuration.GetParameters().SelectMany(p => p.GetAttributes().Values)))
            {
                string applied = string.Join("|", edited.Path.Split('|').Select(step => step.StartsWith("CFG#") && step.EndsWith(EditedConfigurationSuffix)
                    ? step.Substring(0, step.Length - EditedConfigurationSuffix.Length) + AppliedConfigurationSuffix : step));
                parametersManager.GetAttribute(applied)?.ChangeFrom(this, edited.AsObject(), true);
            }
            foreach (IConfiguration subConfiguration in configuration.GetSubConfigurations())
            {
                ApplyEditedValues(subConfiguration as Configuration);
            }
        }

        private static int Depth(string moduleId)
        {
            return moduleId.Count(c => c == '$');
        }

        private void NotifyTopologyService(TopologyServiceType notice, Dictionary<string, string> unloaded, Dictionary<string, string> loaded)
        {
            if (SynchronousServiceExists(TopologyServiceId))
            {
                ExecuteSynchronousDeviceService(TopologyServiceId, notice, unloaded, loaded);
            }
        }

        /// <summary>Loads the modules configuration of a module folder under the given module id, with the saved data given.</summary>
        private void LoadModule(string moduleId, string moduleFolder, XmlDocument data = null)
        {
            string path = moduleFolder + @"\" + ModulesConfigurationFile;
            XmlDocument modules = new XmlDocument { XmlResolver = null };
            if (kernel.FilesManager.DataFolderZipped)
            {
                using (StreamReader reader = kernel.FilesManager.BuildStreamReader(path))
                {
                    modules.Load(reader);
                }
            }
            else
            {
                modules.Load(kernel.GetFullAbsoluteDataPath(null, path));
            }
            foreach (XmlElement module in modules.DocumentElement.SelectNodes("Module"))
            {
                module.SetAttribute("id", moduleId);
            }
            ((ArchitectureKernel)kernel).LoadModules(modules, data);
        }

        /// <summary>A saved DTM keeps the devices of its topology and the saved data, which their modules load with as the DTM starts.</summary>
        protected override void LoadingData(XmlElement dataElement)
        {
            savedDevices = dataElement?.SelectNodes("TopologyDevice").Cast<XmlElement>().ToDictionary(device => device.GetAttribute("module"), device => device.GetAttribute("folder"));
            savedData = dataElement?.OwnerDocument;
        }

        /// <summary>
        /// A saved DTM gets back the devices of its topology, each module with its saved data, as an
        /// applied topology loads them: once the system's modules hold their data and services.
        /// </summary>
        public override void Start()
        {
            if (savedDevices?.Count > 0)
            {
                UpdateTopology(null, new Dictionary<string, string>(), savedDevices, true, savedData);
            }
            savedDevices = null;
            savedData = null;
        }

        protected override void Saving(XmlElement savedDataElement)
        {
            foreach (KeyValuePair<string, string> device in topologyDevices.OrderBy(d => Depth(d.Key)))
            {
                XmlElement element = savedDataElement.OwnerDocument.CreateElement("TopologyDevice");
                element.SetAttribute("module", device.Key);
                element.SetAttribute("folder", device.Value);
                savedDataElement.AppendChild(element);
            }
        }

        #endregion

        #region Device conversion

        /// <summary>Loads the device conversion module, whose parameters manager holds the models of the DTM to convert.</summary>
        public void LoadConversionModule()
        {
            UnloadConversionModule();
            LoadModule(ConversionModuleId, ConversionModulePath);
            deviceConversionPMPort = kernel.ElementsProvider.GetElements<ParametersManagerBrick>()
                .FirstOrDefault(brick => brick.ModuleId == ConversionModuleId)?.parameterManagerPort;
        }

        public void UnloadConversionModule()
        {
            deviceConversionPMPort = null;
            ((ArchitectureKernel)kernel).UnloadModule(ConversionModuleId);
        }

        #endregion
    }
}
