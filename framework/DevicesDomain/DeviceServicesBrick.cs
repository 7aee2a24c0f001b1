using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using System.IO;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Languages;
using ArchitectureLayer.Services;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Configurations;
using RENLAVO.FM.Architecture;
using RENLAVO.SysDev.Architecture;

namespace DevicesDomain
{
    /// <summary>
    /// The device domain's brick that answers the technological layer's internal services of the
    /// start (the ids of DevicesDomainTechnoInterfaces.Devices.DeviceServices): it keeps what the
    /// frame set (the device type, the language, the private dialogs' state) and loads the device's
    /// functions model, named by its context, into the functions provider it consumes:
    /// <code>
    /// &lt;Context&gt;&lt;FunctionsModel modelId="SystemFunctions" path="data\System\Functions.xml" [dependencies="data\System\Dependencies.xml"]&gt;
    ///   [&lt;FunctionService function="RefreshConfiguration" service="RefreshConfigurationSystem"/&gt;]&lt;/FunctionsModel&gt;&lt;/Context&gt;
    /// </code>
    /// registers with it the service each FunctionService names for a function of another name, and
    /// hands the dependencies file, over the environment's values, to the dependencies engine.
    /// </summary>
    public class DeviceServicesBrick : Brick, IServiceOwner, ILanguagesManager
    {
        [ConsumedPort("FunctionsProvider", InitializationRequired.Required)]
        public IFunctionsProvider functionsProvider;

        /// <summary>The environment model (the system device's extra data), which some services keep their values in.</summary>
        [ConsumedPort("ExtraDataParametersManager", InitializationRequired.No)]
        public IParametersManagerPort environment;

        /// <summary>The dependencies engine that keeps the functions' states in step with the environment's values.</summary>
        [ConsumedPort("DependenciesEngine", InitializationRequired.No)]
        public DependenciesEngine.IDependenciesEngine dependenciesEngine;

        /// <summary>The label under which the frame shows the DTM, as SetSystemGuiLabel last gave it.</summary>
        public string SystemGuiLabel { get; set; }

        private string functionsModelId;
        private string functionsModelPath;
        private string dependenciesPath;
        private readonly Dictionary<string, string> functionServices = new Dictionary<string, string>();

        /// <summary>The symbolic device type (.dtm file) the frame gave with SetDeviceInfo; null before.</summary>
        public string DeviceType { get; set; }

        /// <summary>The language the frame set, or the culture of the machine before.</summary>
        public CultureInfo Language { get; set; } = CultureInfo.CurrentUICulture;

        /// <summary>The Windows language id of <see cref="Language"/>, as the help manager asks for it.</summary>
        public string GetCurrentLanguageId()
        {
            return Language.LCID.ToString(CultureInfo.InvariantCulture);
        }

        /// <summary>The RAM configuration of each device the DTM holds under its system device, with its device.</summary>
        public IEnumerable<KeyValuePair<DeviceBrick, IConfiguration>> DriveRamConfigurations()
        {
            foreach (DeviceBrick drive in kernel.ElementsProvider.GetElements<DeviceBrick>().Where(d => !(d is SystemDeviceBrick)))
            {
                IConfiguration ram = drive.ParametersManager?.GetModel("DeviceParameters")?.GetConfiguration("RAM");
                if (ram != null)
                {
                    yield return new KeyValuePair<DeviceBrick, IConfiguration>(drive, ram);
                }
            }
        }

        /// <summary>Whether the DTM's private dialogs are enabled, as the frame last set it.</summary>
        public bool PrivateDialogEnabled { get; set; } = true;

        protected override void OnLoadContext(XmlElement elementContext)
        {
            XmlElement model = elementContext?.SelectSingleNode("FunctionsModel") as XmlElement;
            if (model != null)
            {
                functionsModelId = model.GetAttribute("modelId");
                functionsModelPath = model.GetAttribute("path");
                dependenciesPath = model.GetAttribute("dependencies");
                foreach (XmlElement service in model.SelectNodes("FunctionService"))
                {
                    functionServices[service.GetAttribute("function")] = service.GetAttribute("service");
                }
            }
        }

        /// <summary>Loads the functions model into the functions provider, from the data folder or its archive.</summary>
        protected override void Initializing()
        {
            if (string.IsNullOrEmpty(functionsModelPath))
            {
                return;
            }
            using (StreamReader reader = kernel.FilesManager.BuildStreamReader(functionsModelPath))
            {
                functionsProvider.LoadFunctionsModelBuffer(functionsModelId, reader.ReadToEnd(), null);
            }
            foreach (KeyValuePair<string, string> service in functionServices)
            {
                functionsProvider.RegisterFunctionService(functionsModelId, service.Key, service.Value);
            }
            if (!string.IsNullOrEmpty(dependenciesPath) && dependenciesEngine != null)
            {
                dependenciesEngine.RegisterAttributeProvider(environment);
                dependenciesEngine.LoadDependenciesFile(kernel.FilesManager.DataFolderZipped ? kernel.FilesManager.ExtractFileToIsoLatedStorage(dependenciesPath)[0] : kernel.GetFullAbsoluteDataPath(this, dependenciesPath), true);
            }
        }

        protected override void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort)
        {
            if (consumedPortId == "FunctionsProvider" && !string.IsNullOrEmpty(functionsModelId) && !releasingFunctionalPort.Released)
            {
                functionsProvider.UnloadFunctionsModel(functionsModelId);
            }
        }

        protected override void Loading(XmlDocument architectureElementConfiguration)
        {
        }

        /// <summary>A saved DTM gets back its device type, which the frame gives a new DTM only.</summary>
        protected override void LoadingData(XmlElement dataElement)
        {
            if (dataElement != null && dataElement.HasAttribute("deviceType"))
            {
                DeviceType = dataElement.GetAttribute("deviceType");
            }
        }

        protected override void Saving(XmlElement savedDataElement)
        {
            if (DeviceType != null)
            {
                savedDataElement.SetAttribute("deviceType", DeviceType);
            }
        }

        protected override void Releasing()
        {
        }

        protected override void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort)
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
    }
}
