namespace ParametersManager.Architecture
{
    using System.Collections.Generic;
    using ArchitectureLayer.Architecture;
    using ParametersManager.Descriptors.Model;
    using ParametersManager.Operations;
    using ParametersManager.Valorizations;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Model;

    /// <summary>
    /// The port of a parameters manager: its models, the elements they hold by path, and the
    /// loading and saving of models.
    /// </summary>
    public interface IParametersManagerPort : IFunctionalPort
    {
        event SupportedTypesHandler TypesAdded;

        event SupportedTypesHandler TypesRemoved;

        event ModelLoadedHandler ModelLoaded;

        event ParametersManagerReleasingHandler ParametersManagerReleasing;

        /// <summary>Full id of the manager; it starts the full path of its elements.</summary>
        string PMId { get; }

        IList<string> SupportedTypes { get; }

        IList<OperationSignature> SupportedOperations { get; }

        /// <summary>The attribute at a path such as "MDL#Environment|CFG#States|ATB#Mode"; null otherwise.</summary>
        IAttribute GetAttribute(string fullPath);

        IElement GetElement(string elementFullPath);

        IModel GetModel(string modelId);

        IList<IModel> GetModels();

        IModelDescriptor GetModelDescriptor(string modelId);

        IList<IModelDescriptor> GetModelDescriptors();

        IAttribute BuildConstantAttribute(string value, string typeId);

        IOperation GetOperation(OperationSignature operationSignature);

        void LoadModelsFromFiles(IList<string> modelFilePathsList, IList<string> modelDataBuffersList);

        void LoadModelFromResource(string modelBuffer, string modelDataBuffer);

        void LoadModelFromResource(string moduleId, string modelFilePath, string modelDataBuffer);

        void UnloadModel(string modelId);

        /// <summary>The saved data of a model, to be handed back with it when it is loaded again.</summary>
        string SaveModelData(string modelId);
    }
}
