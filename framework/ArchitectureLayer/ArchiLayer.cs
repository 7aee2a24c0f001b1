using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Xml;
using ArchitectureLayer.Kernel;
using ArchitectureLayer.Services;
using GUIManager.Architecture;
using KernelInterfaces.Architecture;
using KernelInterfaces.Techno;

namespace ArchitectureLayer
{
    /// <summary>
    /// The architecture layer a DTM loads by reflection (TechnoLayer.config.xml, AKLayerToLoad):
    /// one architecture kernel per DTM instance, loaded with the start's modules of that DTM
    /// (data\&lt;AppId&gt;\modules.config.xml, whose root names the kernel's domain), whose services
    /// answer the technological layer's internal services by id. The kernel's errors and events go to the technological layer,
    /// and the services the frame provides are asked of it.
    /// </summary>
    public class ArchiLayer : IArchiLayer, IInternalServicesProvider, IInformationsProvider, IMessageExecutor
    {
        private const string ModulesConfigurationPath = @"data\{0}\modules.config.xml";
        private const string DomainAttribute = "domain";
        private const string ErrorEvent = "KI_ErrorOccured";
        private const string ComRequestService = "ComRequest";

        private ITechnoLayer technoLayer;
        private IFilesManager filesManager;
        private ArchitectureKernel kernel;
        private string modulesConfigurationPath;
        private XmlDocument modulesConfiguration;

        public event ArchitectureUpdatedEventHandler ArchitectureUpdated;

        /// <summary>The kernel of this DTM instance; null before Initialize and after PrepareToRelease.</summary>
        public ArchitectureKernel Kernel
        {
            get { return kernel; }
        }

        public bool Initialize(ITechnoLayer technoLayer, IHMIEntryPoint hmiEntryPoint, string systemTag)
        {
            this.technoLayer = technoLayer;
            filesManager = hmiEntryPoint.GetFilesManager();
            modulesConfigurationPath = string.Format(ModulesConfigurationPath, filesManager.AppId);
            modulesConfiguration = ReadModulesConfiguration();
            kernel = new ArchitectureKernel(modulesConfiguration?.DocumentElement?.GetAttribute(DomainAttribute), Path.GetDirectoryName(typeof(ArchiLayer).Assembly.Location), filesManager);
            kernel.InformationsManager.DtmId = systemTag;
            ServicesManager services = (ServicesManager)kernel.ServicesManager;
            services.ErrorNotified += OnErrorNotified;
            services.EventNotified += technoLayer.OnEvent;
            services.ExternalServicesHandler = ExecuteExternalService;
            try
            {
                LoadModules(null);
                return true;
            }
            catch (Exception exception)
            {
                kernel.Release();
                OnErrorNotified(ErrorLevel.Fatal, "The modules cannot be loaded: " + exception.Message);
                return false;
            }
        }

        /// <summary>The DTM's modules configuration; null when it has none.</summary>
        private XmlDocument ReadModulesConfiguration()
        {
            if (!filesManager.IsFileExistEx(modulesConfigurationPath))
            {
                return null;
            }
            XmlDocument modules = new XmlDocument();
            using (StreamReader reader = filesManager.BuildStreamReader(modulesConfigurationPath))
            {
                modules.Load(reader);
            }
            return modules;
        }

        /// <summary>Loads the start's modules, with the data of a saved DTM when there is one, and starts them.</summary>
        private void LoadModules(XmlDocument savedData)
        {
            if (filesManager.DataFolderZipped)
            {
                kernel.LoadModules(modulesConfiguration ?? throw new FileNotFoundException("The DTM has no modules configuration.", modulesConfigurationPath), savedData);
            }
            else
            {
                kernel.LoadModules(modulesConfigurationPath, savedData);
            }
            kernel.Start();
        }

        /// <summary>
        /// The services the frame provides: a communication request (one XML text) runs through the
        /// technological layer's text overload, which hands it to the active protocol; the others
        /// through its object overload.
        /// </summary>
        private object[] ExecuteExternalService(string serviceId, object[] arguments)
        {
            if (serviceId == ComRequestService && arguments != null && arguments.Length == 1 && arguments[0] is string)
            {
                return new object[] { technoLayer.ExecuteExternalService(serviceId, (string)arguments[0]) };
            }
            return technoLayer.ExecuteExternalService(serviceId, arguments);
        }

        private void OnErrorNotified(ErrorLevel errorLevel, string message)
        {
            XmlDocument document = new XmlDocument();
            XmlElement arguments = document.CreateElement("ErrorOccuredArgs");
            arguments.SetAttribute("level", ((int)errorLevel).ToString());
            arguments.SetAttribute("message", message);
            document.AppendChild(arguments);
            technoLayer.OnEvent(ErrorEvent, document.OuterXml);
        }

        public IInternalServicesProvider GetInternalServicesProvider()
        {
            return this;
        }

        public IInformationsProvider GetInformationsProvider()
        {
            return this;
        }

        public IMessageExecutor GetMessageExecutor()
        {
            return this;
        }

        /// <summary>Loads the modules again with the saved data of the DTM.</summary>
        public bool SetDataToLoad(string dataToLoad)
        {
            XmlDocument savedData = new XmlDocument();
            savedData.LoadXml(dataToLoad);
            kernel.Release();
            LoadModules(savedData);
            ArchitectureUpdated?.Invoke();
            return true;
        }

        public string GetDataToSave()
        {
            return kernel.SaveData().OuterXml;
        }

        public void PrepareToRelease()
        {
            kernel.Release();
            kernel = null;
        }

        #region IInternalServicesProvider

        /// <summary>The first result of the service, as text; null when no service answers the id.</summary>
        public string ExecuteInternalService(string serviceId, string arguments)
        {
            object[] result = ExecuteInternalService(serviceId, new object[] { arguments });
            return result != null && result.Length > 0 ? result[0] as string : null;
        }

        /// <summary>The results of the service; null when no service answers the id.</summary>
        public object[] ExecuteInternalService(string serviceId, params object[] arguments)
        {
            if (!kernel.ServicesManager.SynchronousServiceRegistered(serviceId))
            {
                return null;
            }
            return kernel.ServicesManager.ExecuteInternalService(serviceId, arguments);
        }

        /// <summary>True when a panel of the GUI manager shows the service.</summary>
        public bool GetGraphicalServiceScreen(string serviceId)
        {
            return serviceId != null && kernel.ElementsProvider.GetElements<GUIManagerBrick>().Any(g => g.GetPanelData(serviceId) != null);
        }

        /// <summary>The panel a GUI manager creates for the service; null when none registers it.</summary>
        public object CreateGraphicalServiceScreen(string serviceId)
        {
            return serviceId == null ? null : kernel.ElementsProvider.GetElements<GUIManagerBrick>().Select(g => g.CreatePanel(serviceId)).FirstOrDefault(p => p != null);
        }

        public bool GetGraphicalServiceScreen(string serviceId, out Size size)
        {
            size = Size.Empty;
            return GetGraphicalServiceScreen(serviceId);
        }

        #endregion
    }
}
