namespace ParametersManager.Architecture
{
    using System;
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Schema;
    using ArchitectureLayer.Architecture;
    using ArchitectureLayer.Architecture.Attributes;
    using ArchitectureLayer.Services;
    using ParametersManager.Descriptors.DataTypes;
    using ParametersManager.Descriptors.Model;
    using ParametersManager.Descriptors.Parameters;
    using ParametersManager.Operations;
    using ParametersManager.Services;
    using ParametersManager.Valorizations;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Groups;
    using ParametersManager.Valorizations.Model;
    using ParametersManager.Valorizations.Parameters;
    using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

    /// <summary>
    /// Brick that holds the models of a module. Its configuration names the model files it loads
    /// when initialized (&lt;Model file=".\data\...xml"/&gt;, see ModelReader for their content); the data it saves
    /// and loads back holds one ModelData element per model. A Parameter element that names a
    /// class is built as that class, from its descriptor and the kernel.
    /// </summary>
    public class ParametersManagerBrick : Brick
    {
        private const string ModelElementName = "Model";
        private const string ModelDataElementName = "ModelData";
        private const string ParametersManagerServicesId = "ParametersManagerServices";

        [ProvidedPort("ParametersManager")]
        public ParametersManagerPort parameterManagerPort;

        /// <summary>Schemas the configuration is checked against, when they are installed.</summary>
        protected List<string> configSchemas = new List<string>();

        /// <summary>True for the brick that holds the device's parameter model.</summary>
        protected bool deviceParameterModel;

        private readonly Dictionary<string, Model> models = new Dictionary<string, Model>();
        private readonly IDictionary<string, IDataType> dataTypes = ModelReader.BuiltInDataTypes();
        private readonly List<string> supportedDataTypes;
        private readonly List<string> modelFiles = new List<string>();
        private readonly Dictionary<OperationSignature, IOperation> operations = new Dictionary<OperationSignature, IOperation>();

        public ParametersManagerBrick()
        {
            this.supportedDataTypes = this.dataTypes.Keys.ToList();
        }

        public IList<string> SupportedDataTypes => this.supportedDataTypes;

        #region Brick life
        protected override void Loading(XmlDocument architectureElementConfiguration)
        {
            this.DoLoadConfiguration(architectureElementConfiguration);
        }

        /// <summary>Creates the port, checks the configuration and keeps the model files it names.</summary>
        protected virtual void DoLoadConfiguration(XmlDocument configDocument)
        {
            this.parameterManagerPort = new ParametersManagerPort(this, this);
            if (configDocument?.DocumentElement == null)
            {
                return;
            }
            this.Validate(configDocument);
            this.AddModelFiles(configDocument.DocumentElement);
        }

        private void AddModelFiles(XmlElement element)
        {
            foreach (XmlElement modelElement in element.GetElementsByTagName(ModelElementName).OfType<XmlElement>())
            {
                this.modelFiles.Add(modelElement.GetAttribute("file"));
            }
        }

        private void Validate(XmlDocument configDocument)
        {
            XmlSchemaSet schemas = new XmlSchemaSet();
            foreach (string schema in this.configSchemas)
            {
                string path = this.DataPath(schema);
                if (File.Exists(path))
                {
                    schemas.Add(null, path);
                }
            }
            if (schemas.Count > 0)
            {
                configDocument.Schemas = schemas;
                configDocument.Validate(null);
            }
        }

        /// <summary>A Context element may name model files, as the configuration does.</summary>
        protected override void OnLoadContext(XmlElement elementContext)
        {
            if (elementContext != null)
            {
                this.AddModelFiles(elementContext);
            }
        }

        /// <summary>Loads the model files named by the configuration and the context, once the ports are bound.</summary>
        protected override void Initializing()
        {
            foreach (string modelFile in this.modelFiles)
            {
                this.LoadModelFromResource(this.ModuleId, modelFile, null);
            }
            this.modelFiles.Clear();
        }

        /// <summary>Sets back the values saved by Saving, model by model.</summary>
        protected override void LoadingData(XmlElement dataElement)
        {
            if (dataElement == null)
            {
                return;
            }
            foreach (XmlElement modelData in dataElement.GetElementsByTagName(ModelDataElementName).OfType<XmlElement>().ToList())
            {
                Model model;
                lock (this.models)
                {
                    this.models.TryGetValue(modelData.GetAttribute("modelId"), out model);
                }
                if (model != null)
                {
                    ModelReader.ApplyData(model, modelData.OuterXml);
                }
            }
        }

        protected override void Saving(XmlElement savedDataElement)
        {
            foreach (IModel model in this.GetModels())
            {
                XmlDocument data = ModelReader.Parse(this.SaveModelDatas(model.Id));
                savedDataElement.AppendChild(savedDataElement.OwnerDocument.ImportNode(data.DocumentElement, true));
            }
        }

        /// <summary>Unloads every model and releases the port.</summary>
        protected override void Releasing()
        {
            foreach (IModel model in this.GetModels())
            {
                this.UnloadModel(model.Id);
            }
            this.parameterManagerPort?.Release();
        }

        /// <summary>Tells the port's subscribers that the manager goes away.</summary>
        public override void BeforeRelease()
        {
            this.parameterManagerPort?.NotifyReleasing();
        }

        public override void Start()
        {
            // The models are ready once loaded; nothing runs in the background.
        }

        public override void Stop()
        {
            // Nothing runs in the background.
        }

        protected override void PortInitialized(string consumedPortId, IFunctionalPort initializedFunctionalPort)
        {
            // The parameters manager consumes no port.
        }

        protected override void PortReleasing(string consumedPortId, IFunctionalPort releasingFunctionalPort)
        {
            // The parameters manager consumes no port.
        }

        protected override void DomainInformationsListChanged(string domainId, List<string> addedInformations, List<string> removedInformations)
        {
            // Models don't depend on other domains.
        }

        protected override void RemoteDomainAdded(string addedRemoteDomainId, List<string> addedRemoteDomainInformationsList)
        {
            // Models don't depend on other domains.
        }

        protected override void RemoteDomainRemoved(string removedRemoteDomainId)
        {
            // Models don't depend on other domains.
        }
        #endregion

        #region Models
        private string DataPath(string relativePath)
        {
            return this.Kernel != null ? this.Kernel.GetFullAbsoluteDataPath(this, relativePath) : relativePath;
        }

        /// <summary>Loads a model file of a module, then sets the saved data onto it when given.</summary>
        public virtual void LoadModelFromResource(string moduleId, string modelFilePath, string modelDataBuffer)
        {
            string path = this.DataPath(modelFilePath);
            if (this.Kernel?.FilesManager != null && this.Kernel.FilesManager.DataFolderZipped && !Path.IsPathRooted(modelFilePath))
            {
                // A zipped DTM reads its models from its archive.
                using (StreamReader reader = this.Kernel.FilesManager.BuildStreamReader(modelFilePath))
                {
                    this.AddModel(reader.ReadToEnd(), path, modelDataBuffer);
                }
                return;
            }
            this.AddModel(File.ReadAllText(path), path, modelDataBuffer);
        }

        /// <summary>Loads a model given as XML text.</summary>
        public virtual void LoadModelFromResource(string modelBuffer, string modelDataBuffer)
        {
            this.AddModel(modelBuffer, "resource", modelDataBuffer);
        }

        public void LoadModelsFromFiles(IList<string> modelFilePathsList, IList<string> modelDataBuffersList)
        {
            for (int index = 0; index < modelFilePathsList.Count; index++)
            {
                string data = modelDataBuffersList != null && index < modelDataBuffersList.Count ? modelDataBuffersList[index] : null;
                this.LoadModelFromResource(this.ModuleId, modelFilePathsList[index], data);
            }
        }

        private void AddModel(string modelXml, string source, string modelDataBuffer)
        {
            Model model = new ModelReader(this.dataTypes, this.CreateCustomParameter).Read(modelXml, source);
            model.SetPMId(this.FullId);
            model.Kernel = this.kernel;
            foreach (IElement element in model.SelfAndDescendants())
            {
                if (element is Attribute attribute)
                {
                    attribute.StateChanged += this.AttributeStateChanged;
                }
                else if (element is IGroup group)
                {
                    group.OnGroupModifiedStateChange += this.GroupModifiedStateChanged;
                }
            }
            if (!string.IsNullOrEmpty(modelDataBuffer))
            {
                ModelReader.ApplyData(model, modelDataBuffer);
            }
            bool replaced;
            lock (this.models)
            {
                replaced = this.models.ContainsKey(model.Id);
            }
            if (replaced)
            {
                this.UnloadModel(model.Id);
            }
            lock (this.models)
            {
                this.models[model.Id] = model;
                this.supportedDataTypes.AddRange(model.DataTypeIds.Where(id => !this.supportedDataTypes.Contains(id)));
            }
            if (model.DataTypeIds.Count > 0)
            {
                this.parameterManagerPort?.NotifyAddedTypes(model.DataTypeIds.ToList());
            }
            this.parameterManagerPort?.NotifyModelLoaded(model);
        }

        /// <summary>
        /// Reports each change of an attribute to the parameters manager services, which keep the
        /// modified attributes until they are applied or cancelled.
        /// </summary>
        private void AttributeStateChanged(object sender, Attribute attribute, bool persistedValueChanged)
        {
            IServicesManager services = this.Kernel?.ServicesManager;
            if (services != null && services.SynchronousServiceRegistered(ParametersManagerServicesId))
            {
                services.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.OnAttributeValueChanged, attribute, sender, persistedValueChanged);
            }
        }

        /// <summary>Reports a group whose content changed, so that it is applied or cancelled with the attributes.</summary>
        private void GroupModifiedStateChanged(IGroup group, bool modified)
        {
            IServicesManager services = this.Kernel?.ServicesManager;
            if (modified && services != null && services.SynchronousServiceRegistered(ParametersManagerServicesId))
            {
                services.ExecuteInternalService(ParametersManagerServicesId, PMServicesType.OnGroupMofication, group, modified);
            }
        }

        /// <summary>Builds the parameter class a model file names, found among the loaded assemblies.</summary>
        private Parameter CreateCustomParameter(ParameterDescriptor descriptor, string className)
        {
            Type type = Type.GetType(className) ?? AppDomain.CurrentDomain.GetAssemblies()
                .Select(assembly => assembly.GetType(className))
                .FirstOrDefault(found => found != null);
            if (type == null || !typeof(Parameter).IsAssignableFrom(type))
            {
                throw new TypeLoadException("No parameter class " + className + " for parameter " + descriptor.Id);
            }
            return (Parameter)Activator.CreateInstance(type, descriptor, this.Kernel);
        }

        public void UnloadModel(string modelId)
        {
            Model model;
            lock (this.models)
            {
                if (!this.models.TryGetValue(modelId, out model))
                {
                    return;
                }
                this.models.Remove(modelId);
                foreach (string typeId in model.DataTypeIds)
                {
                    this.dataTypes.Remove(typeId);
                    this.supportedDataTypes.Remove(typeId);
                }
            }
            if (model.DataTypeIds.Count > 0)
            {
                this.parameterManagerPort?.NotifyRemovedTypes(model.DataTypeIds.ToList());
            }
        }

        /// <summary>The saved data of a model (see ModelReader.SaveData), null for an unknown model.</summary>
        public string SaveModelDatas(string modelId)
        {
            Model model;
            lock (this.models)
            {
                this.models.TryGetValue(modelId, out model);
            }
            return model == null ? null : ModelReader.SaveData(model);
        }

        public IModel GetModel(string modelId)
        {
            Model model = null;
            lock (this.models)
            {
                if (modelId != null)
                {
                    this.models.TryGetValue(modelId, out model);
                }
            }
            return model;
        }

        public IList<IModel> GetModels()
        {
            lock (this.models)
            {
                return this.models.Values.Cast<IModel>().ToList();
            }
        }

        public IModelDescriptor GetModelDescriptor(string modelId)
        {
            return this.GetModel(modelId) as IModelDescriptor;
        }

        public IList<IModelDescriptor> GetModelDescriptors()
        {
            return this.GetModels().Cast<IModelDescriptor>().ToList();
        }

        /// <summary>
        /// The element at a path; the path may start with the manager's id, and its part from
        /// "MDL#model" on names the element.
        /// </summary>
        public IElement GetElement(string elementFullPath)
        {
            if (string.IsNullOrEmpty(elementFullPath))
            {
                return null;
            }
            string[] keys = elementFullPath.Split(Element.PathSeparator);
            string modelPrefix = AttributsConstants.ModelKind + Element.KindSeparator;
            int modelIndex = Array.FindIndex(keys, key => key.StartsWith(modelPrefix, StringComparison.Ordinal));
            if (modelIndex < 0)
            {
                return null;
            }
            Model model = this.GetModel(keys[modelIndex].Substring(modelPrefix.Length)) as Model;
            return model?.Find(keys.Skip(modelIndex + 1));
        }

        /// <summary>A constant attribute of a known data type; null for an unknown type or a value it can't hold.</summary>
        public IAttribute BuildConstantAttribute(string value, string typeId)
        {
            lock (this.models)
            {
                if (typeId == null || !this.dataTypes.ContainsKey(typeId))
                {
                    return null;
                }
                return new ModelReader(this.dataTypes, null).BuildAttribute("Constant", typeId, value, true);
            }
        }
        #endregion

        #region Operations
        /// <summary>Offers an operation through the port.</summary>
        public void RegisterOperation(IOperation operation)
        {
            lock (this.operations)
            {
                this.operations[operation.Signature] = operation;
            }
        }

        public IOperation GetOperation(OperationSignature operationSignature)
        {
            IOperation operation = null;
            lock (this.operations)
            {
                if (operationSignature != null)
                {
                    this.operations.TryGetValue(operationSignature, out operation);
                }
            }
            return operation;
        }

        public IList<OperationSignature> GetSupportedOperations()
        {
            lock (this.operations)
            {
                return this.operations.Keys.ToList();
            }
        }
        #endregion
    }
}
