using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using ArchitectureLayer.Architecture;
using ArchitectureLayer.Architecture.Attributes;
using ArchitectureLayer.Architecture.ElementsProvider;
using ArchitectureLayer.Configuration;
using ArchitectureLayer.Informations;
using ArchitectureLayer.Services;
using KernelInterfaces.Architecture;

namespace ArchitectureLayer.Kernel
{
    /// <summary>
    /// The architecture kernel of one domain. LoadModules reads a modules configuration
    /// (data\Schemas\CommonFmk\ArchitectureLayer\modules.config.xsd):
    /// <code>
    /// &lt;Modules&gt;
    ///   &lt;DatabaseValue key="Protocols\Chains"&gt;...&lt;/DatabaseValue&gt;
    ///   &lt;Module id="SystemDeviceModule"&gt;
    ///     &lt;Brick id="SystemDevice" type="Namespace.TypeName"&gt;
    ///       &lt;BrickDefinition&gt;...&lt;/BrickDefinition&gt;   given to Loading as a document
    ///       &lt;Context&gt;...&lt;/Context&gt;                   given to OnLoadContext
    ///       &lt;ConsumedPort id="ParametersManager" provider="SystemDeviceModule#PM" port="ParametersManager"/&gt;
    ///       &lt;Services namespace="Product.Services"/&gt;    every [DefaultService(true)] class of it
    ///       &lt;Service type="Product.Services.Connect"/&gt;   one service class
    ///     &lt;/Brick&gt;
    ///   &lt;/Module&gt;
    /// &lt;/Modules&gt;
    /// </code>
    /// Each brick is registered in the elements provider as DomainId#ModuleId#BrickId. A consumed
    /// port with no ConsumedPort element gets the first port provided under its id that fits.
    /// </summary>
    public class ArchitectureKernel : IKernel
    {
        private const string ModulesSchemaPath = @"data\Schemas\CommonFmk\ArchitectureLayer\modules.config.xsd";

        private readonly string binFolderPath;
        private readonly ElementsRegistry elementsProvider = new ElementsRegistry();
        private readonly ServicesManager servicesManager;
        private readonly List<LoadedBrick> bricks = new List<LoadedBrick>();
        private readonly Dictionary<string, string> databaseValues = new Dictionary<string, string>();
        private bool started;
        private XmlDocument loadingSavedData;

        public ArchitectureKernel(string domainId, string binFolderPath, IFilesManager filesManager)
        {
            DomainId = domainId ?? string.Empty;
            this.binFolderPath = binFolderPath;
            FilesManager = filesManager;
            servicesManager = new ServicesManager(this);
            ProgramDataFolderPath = Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData);
        }

        public string DomainId { get; private set; }

        public IElementsProvider ElementsProvider
        {
            get { return elementsProvider; }
        }

        public IServicesManager ServicesManager
        {
            get { return servicesManager; }
        }

        public IFilesManager FilesManager { get; private set; }

        public InformationsManager InformationsManager { get; } = new InformationsManager();

        public PluginsKernel.Logger.KernelLogger KernelLogger { get; } = new PluginsKernel.Logger.KernelLogger();

        public DtmMode DtmMode { get; set; }

        public UserLevel UserLevel { get; set; }

        public bool AllowModification { get; set; }

        public bool IsControlInterface { get; set; }

        public bool IsControlInterfacePlus { get; set; }

        /// <summary>Folder GetProgramDataFolderPath resolves against.</summary>
        public string ProgramDataFolderPath { get; set; }

        /// <summary>The loaded bricks, in loading order.</summary>
        public IList<Brick> Bricks
        {
            get { return bricks.Select(b => b.Brick).ToList(); }
        }

        #region Paths

        private static string Normalize(string path)
        {
            string normalized = (path ?? string.Empty).Replace('\\', Path.DirectorySeparatorChar).Replace('/', Path.DirectorySeparatorChar);
            string currentFolder = "." + Path.DirectorySeparatorChar;
            while (normalized.StartsWith(currentFolder, StringComparison.Ordinal))
            {
                normalized = normalized.Substring(currentFolder.Length);
            }
            return normalized;
        }

        private static string Combine(string folder, string relativePath)
        {
            string normalized = Normalize(relativePath);
            return Path.IsPathRooted(normalized) ? normalized : Path.Combine(folder ?? string.Empty, normalized);
        }

        public string GetFullAbsoluteDataPath(IArchitectureElement element, string relativePath)
        {
            return Combine(FilesManager.DataFolderAbsolutePath, relativePath);
        }

        public string GetFullAbsoluteBinPath(string relativePath = "")
        {
            // The folder itself ends with its separator, as callers append file names to it.
            if (string.IsNullOrEmpty(relativePath) && !string.IsNullOrEmpty(binFolderPath))
                return binFolderPath.TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Combine(binFolderPath, relativePath);
        }

        public string GetFullAbsoluteBitmapsPath(string relativePath)
        {
            return Combine(Path.Combine(FilesManager.DataFolderAbsolutePath, "data", "Bitmaps"), relativePath);
        }

        public string GetProgramDataFolderPath(string relativePath)
        {
            return Combine(ProgramDataFolderPath, relativePath);
        }

        public string ReadPS3DBValue(string key)
        {
            string value;
            return key != null && databaseValues.TryGetValue(key, out value) ? value : null;
        }

        #endregion

        #region Modules

        /// <summary>
        /// Loads the modules of the configuration file (relative to the data folder), checking it
        /// against modules.config.xsd unless the data folder is zipped.
        /// </summary>
        public void LoadModules(string modulesConfigurationPath, XmlDocument savedData = null)
        {
            XmlDocument configuration = new XmlDocument();
            configuration.Load(GetFullAbsoluteDataPath(null, modulesConfigurationPath));
            if (!FilesManager.DataFolderZipped)
            {
                configuration.Schemas.Add(null, GetFullAbsoluteDataPath(null, ModulesSchemaPath));
                configuration.Validate(null);
            }
            LoadModules(configuration, savedData);
        }

        /// <summary>
        /// Creates and registers the bricks of every module of the configuration, binds their ports,
        /// initializes them, gives them their saved data and registers their services. A brick
        /// type, port or service that cannot be found throws and leaves the modules unloaded.
        /// </summary>
        public void LoadModules(XmlDocument modulesConfiguration, XmlDocument savedData = null)
        {
            // A module loaded while saved data loads (a device of the saved topology) gets its part of them.
            XmlDocument outerSavedData = loadingSavedData;
            savedData = savedData ?? outerSavedData;
            loadingSavedData = savedData;
            try
            {
                LoadModulesWithData(modulesConfiguration, savedData);
            }
            finally
            {
                loadingSavedData = outerSavedData;
            }
        }

        private void LoadModulesWithData(XmlDocument modulesConfiguration, XmlDocument savedData)
        {
            XmlElement root = modulesConfiguration.DocumentElement;
            foreach (XmlElement value in root.SelectNodes("DatabaseValue"))
            {
                databaseValues[value.GetAttribute("key")] = value.SelectSingleNode("*") != null ? value.InnerXml : value.InnerText;
            }

            List<LoadedBrick> loaded = new List<LoadedBrick>();
            try
            {
                foreach (XmlElement module in root.SelectNodes("Module"))
                {
                    foreach (XmlElement brickElement in module.SelectNodes("Brick"))
                    {
                        loaded.Add(CreateBrick(module.GetAttribute("id"), brickElement));
                    }
                }
                foreach (LoadedBrick brick in loaded)
                {
                    brick.Brick.Load(LoadedBrick.DefinitionOf(brick.Configuration));
                    RegisterInformations(brick);
                }
                foreach (LoadedBrick brick in loaded)
                {
                    brick.Brick.LoadContext(brick.Configuration.SelectSingleNode("Context") as XmlElement);
                }
                foreach (LoadedBrick brick in loaded)
                {
                    BindConsumedPorts(brick);
                }
                foreach (LoadedBrick brick in loaded)
                {
                    brick.Brick.Initialize();
                }
                foreach (LoadedBrick brick in loaded)
                {
                    XmlElement data = savedData?.DocumentElement?.SelectNodes("Element").Cast<XmlElement>()
                        .FirstOrDefault(e => e.GetAttribute("id") == brick.Brick.FullId);
                    if (data != null)
                    {
                        brick.Brick.LoadData(data);
                    }
                }
                foreach (LoadedBrick brick in loaded)
                {
                    RegisterServices(brick);
                }
            }
            catch
            {
                foreach (LoadedBrick brick in loaded)
                {
                    Forget(brick);
                }
                throw;
            }

            if (started)
            {
                foreach (LoadedBrick brick in loaded)
                {
                    brick.Brick.Start();
                }
            }
        }

        private LoadedBrick CreateBrick(string moduleId, XmlElement brickElement)
        {
            Type type = ResolveType(brickElement.GetAttribute("type"));
            Brick brick = (Brick)Activator.CreateInstance(type, true);
            brick.Attach(this, moduleId, brickElement.GetAttribute("id"));
            LoadedBrick loadedBrick = new LoadedBrick(brick, brickElement);
            elementsProvider.RegisterElement(brick.FullId, brick);
            lock (bricks)
            {
                bricks.Add(loadedBrick);
            }
            return loadedBrick;
        }

        private static Type ResolveType(string typeName)
        {
            Type type = Type.GetType(typeName);
            if (type == null)
            {
                type = AppDomain.CurrentDomain.GetAssemblies().Select(a => a.GetType(typeName)).FirstOrDefault(t => t != null);
            }
            if (type == null)
            {
                throw new TypeLoadException("The type '" + typeName + "' named in the modules configuration cannot be found.");
            }
            return type;
        }

        private void RegisterInformations(LoadedBrick brick)
        {
            foreach (FieldInfo field in LoadedBrick.FieldsOf(brick.Brick.GetType()))
            {
                object information = field.GetValue(brick.Brick);
                if (information != null && field.IsDefined(typeof(ProvidedInformationAttribute), true))
                {
                    string informationId = (information as Information)?.FullId ?? brick.Brick.FullId + "#" + field.Name;
                    elementsProvider.RegisterElement(informationId, information);
                    brick.Informations.Add(informationId);
                }
            }
        }

        private void BindConsumedPorts(LoadedBrick brick)
        {
            foreach (MemberInfo member in LoadedBrick.MembersOf(brick.Brick.GetType()))
            {
                ConsumedPortAttribute consumed = (ConsumedPortAttribute)Attribute.GetCustomAttribute(member, typeof(ConsumedPortAttribute), true);
                if (consumed == null)
                {
                    continue;
                }
                Type portType = member is FieldInfo ? ((FieldInfo)member).FieldType : ((PropertyInfo)member).PropertyType;
                object port = FindProvidedPort(brick, consumed.PortId, portType);
                if (port == null)
                {
                    if (consumed.InitializationRequired == InitializationRequired.Required)
                    {
                        throw new InvalidOperationException("No brick provides the port '" + consumed.PortId + "' that '" + brick.Brick.FullId + "' requires.");
                    }
                    continue;
                }
                LoadedBrick.SetValue(member, brick.Brick, port);
                brick.ConsumedPorts.Add(new KeyValuePair<MemberInfo, string>(member, consumed.PortId));
                brick.Brick.ConnectPort(consumed.PortId, port as IFunctionalPort);
            }
        }

        private object FindProvidedPort(LoadedBrick consumer, string consumedPortId, Type portType)
        {
            XmlElement binding = consumer.Configuration.SelectNodes("ConsumedPort").Cast<XmlElement>()
                .FirstOrDefault(e => e.GetAttribute("id") == consumedPortId);
            string providedPortId = binding != null && binding.HasAttribute("port") ? binding.GetAttribute("port") : consumedPortId;
            IEnumerable<LoadedBrick> providers;
            lock (bricks)
            {
                providers = bricks.ToList();
            }
            if (binding != null && binding.HasAttribute("provider"))
            {
                string providerId = DomainId + "#" + binding.GetAttribute("provider");
                providers = providers.Where(b => b.Brick.FullId == providerId);
            }
            return providers.SelectMany(b => b.ProvidedPorts())
                .Where(p => p.Key == providedPortId && portType.IsInstanceOfType(p.Value))
                .Select(p => p.Value)
                .FirstOrDefault();
        }

        private void RegisterServices(LoadedBrick brick)
        {
            IServiceOwner owner = brick.Brick as IServiceOwner;
            List<Type> serviceTypes = new List<Type>();
            foreach (XmlElement services in brick.Configuration.SelectNodes("Services"))
            {
                string serviceNamespace = services.GetAttribute("namespace");
                serviceTypes.AddRange(AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
                    .Where(t => t.Namespace == serviceNamespace && typeof(Service).IsAssignableFrom(t) && !t.IsAbstract
                                && ((DefaultServiceAttribute)Attribute.GetCustomAttribute(t, typeof(DefaultServiceAttribute), true))?.Enabled == true
                                && OwnerConstructor(t, brick.Brick) != null));
            }
            foreach (XmlElement service in brick.Configuration.SelectNodes("Service"))
            {
                serviceTypes.Add(ResolveType(service.GetAttribute("type")));
            }
            if (serviceTypes.Count > 0 && owner == null)
            {
                throw new InvalidOperationException("The brick '" + brick.Brick.FullId + "' is no service owner and cannot hold services.");
            }
            foreach (Type serviceType in serviceTypes)
            {
                ConstructorInfo constructor = OwnerConstructor(serviceType, brick.Brick);
                if (constructor == null)
                {
                    throw new InvalidOperationException("The service '" + serviceType.FullName + "' has no constructor taking the brick '" + brick.Brick.FullId + "'.");
                }
                servicesManager.RegisterService((Service)constructor.Invoke(new object[] { brick.Brick }));
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException exception)
            {
                return exception.Types.Where(t => t != null);
            }
        }

        private static ConstructorInfo OwnerConstructor(Type serviceType, Brick owner)
        {
            return serviceType.GetConstructors(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)
                .FirstOrDefault(c => c.GetParameters().Length == 1 && c.GetParameters()[0].ParameterType.IsInstanceOfType(owner));
        }

        #endregion

        #region Life

        /// <summary>Starts every loaded brick; bricks loaded later start as they load.</summary>
        public void Start()
        {
            started = true;
            foreach (Brick brick in Bricks)
            {
                brick.Start();
            }
        }

        public void Stop()
        {
            started = false;
            foreach (Brick brick in Bricks)
            {
                brick.Stop();
            }
        }

        /// <summary>Writes the data of every brick into one document, an Element per brick.</summary>
        public XmlDocument SaveData()
        {
            XmlDocument document = new XmlDocument();
            XmlElement root = document.CreateElement("SavedData");
            document.AppendChild(root);
            foreach (Brick brick in Bricks)
            {
                XmlElement element = document.CreateElement("Element");
                element.SetAttribute("id", brick.FullId);
                brick.Save(element);
                root.AppendChild(element);
            }
            return document;
        }

        public void AddRemoteDomain(string remoteDomainId, List<string> remoteDomainInformations)
        {
            foreach (Brick brick in Bricks)
            {
                brick.NotifyRemoteDomainAdded(remoteDomainId, remoteDomainInformations);
            }
        }

        public void RemoveRemoteDomain(string remoteDomainId)
        {
            foreach (Brick brick in Bricks)
            {
                brick.NotifyRemoteDomainRemoved(remoteDomainId);
            }
        }

        /// <summary>Tells every brick that the informations a domain provides changed.</summary>
        public void ChangeDomainInformations(string domainId, List<string> addedInformations, List<string> removedInformations)
        {
            foreach (Brick brick in Bricks)
            {
                brick.NotifyDomainInformationsListChanged(domainId, addedInformations, removedInformations);
            }
        }

        /// <summary>Releases the bricks of a module, the last loaded first.</summary>
        public void UnloadModule(string moduleId)
        {
            List<LoadedBrick> module;
            lock (bricks)
            {
                module = bricks.Where(b => b.Brick.ModuleId == moduleId).Reverse().ToList();
            }
            Release(module);
        }

        /// <summary>Stops and releases every brick, the last loaded first.</summary>
        public void Release()
        {
            List<LoadedBrick> all;
            lock (bricks)
            {
                all = Enumerable.Reverse(bricks).ToList();
            }
            Release(all);
            started = false;
        }

        private void Release(List<LoadedBrick> releasing)
        {
            foreach (LoadedBrick brick in releasing)
            {
                if (started)
                {
                    brick.Brick.Stop();
                }
                brick.Brick.BeforeRelease();
            }
            foreach (LoadedBrick brick in releasing)
            {
                StopServices(brick);
            }
            HashSet<object> releasedPorts = new HashSet<object>(releasing.SelectMany(b => b.ProvidedPorts()).Select(p => p.Value));
            List<LoadedBrick> all;
            lock (bricks)
            {
                all = bricks.ToList();
            }
            foreach (LoadedBrick consumer in all)
            {
                foreach (KeyValuePair<MemberInfo, string> consumed in consumer.ConsumedPorts.ToList())
                {
                    object port = LoadedBrick.GetValue(consumed.Key, consumer.Brick);
                    if (releasing.Contains(consumer) || releasedPorts.Contains(port))
                    {
                        consumer.Brick.DisconnectPort(consumed.Value, port as IFunctionalPort);
                        LoadedBrick.SetValue(consumed.Key, consumer.Brick, null);
                        consumer.ConsumedPorts.Remove(consumed);
                    }
                }
            }
            foreach (IFunctionalPort port in releasedPorts.OfType<IFunctionalPort>())
            {
                port.Release();
            }
            foreach (LoadedBrick brick in releasing)
            {
                brick.Brick.Release();
                Forget(brick);
            }
        }

        private void StopServices(LoadedBrick brick)
        {
            IServiceOwner owner = brick.Brick as IServiceOwner;
            if (owner != null)
            {
                servicesManager.UnregisterServices(owner);
            }
        }

        /// <summary>Removes the brick, its services and its informations from the kernel.</summary>
        private void Forget(LoadedBrick brick)
        {
            StopServices(brick);
            foreach (string information in brick.Informations)
            {
                elementsProvider.UnregisterElement(information);
            }
            elementsProvider.UnregisterElement(brick.Brick.FullId);
            lock (bricks)
            {
                bricks.Remove(brick);
            }
        }

        #endregion
    }
}
