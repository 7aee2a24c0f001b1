/*
 * Exposes a parameters-manager brick to other architecture elements through a port. Model queries,
 * element lookups, operations and model loading, unloading and saving are forwarded unchanged to
 * the brick given to the constructor. The port itself owns the events for added or removed data
 * types, loaded models and release. The Notify methods raise these events; none of them is called
 * in this file. DoRelease drops the release subscribers, so NotifyReleasing must run before the
 * port is released if listeners are to hear it.
 */
namespace ParametersManager.Architecture
{
    using ArchitectureLayer.Architecture;
    using ParametersManager.Descriptors.Model;
    using ParametersManager.Operations;
    using ParametersManager.Valorizations;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Model;
    using System.Collections.Generic;
    using ParametersManager.Descriptors.DataTypes;

    public class ParametersManagerPort : FunctionalPort, IParametersManagerPort
    {
        /// <summary>
        /// Every delegating member goes through this field, which is set once in the constructor
        /// and never checked, so a null brick makes each forwarding call throw
        /// NullReferenceException.
        /// </summary>
        private readonly ParametersManagerBrick parametersManagerBrick;

        #region IParametersManagerProviderPort
        public event SupportedTypesHandler TypesAdded;
        public event SupportedTypesHandler TypesRemoved;
        public void NotifyAddedTypes(IList<string> addedDataTypesList)
        {
            // The null check skips raising the event when nobody has subscribed; the caller's list
            // object itself is handed to the handlers.
            if (TypesAdded != null)
            {
                TypesAdded(this, addedDataTypesList);
            }
        }

        public void NotifyRemovedTypes(IList<string> removedDataTypesList)
        {
            if (TypesRemoved != null)
            {
                TypesRemoved(this, removedDataTypesList);
            }
        }

        public event ModelLoadedHandler ModelLoaded;

        public void NotifyModelLoaded(IModel model)
        {
            if (ModelLoaded != null)
            {
                ModelLoaded(this, model);
            }
        }

        public string PMId
        {
            get
            {
                // Read from the brick on every access rather than cached, so it follows any change
                // to the brick's FullId.
                return parametersManagerBrick.FullId;
            }
        }

        public IList<string> SupportedTypes
        {
            get
            {
                return parametersManagerBrick.SupportedDataTypes;
            }
        }
        #endregion IParametersManagerProviderPort

        /// <summary>
        /// The owner is passed to the FunctionalPort base; the brick is only stored here for
        /// delegation.
        /// </summary>
        public ParametersManagerPort(ParametersManagerBrick myParametersManagerBrick, IArchitectureElement myPortOwner) :
            base(myPortOwner)
        {
            this.parametersManagerBrick = myParametersManagerBrick;
        }

        /// <summary>
        /// Gets an attribute from a fullPath.
        /// </summary>
        /// <param name="fullPath">The full path.</param>
        /// <returns>The attribute if existing, null otherwise.</returns>
        public IAttribute GetAttribute(string fullPath)
        {
            IAttribute attribute;
            IElement element = this.parametersManagerBrick.GetElement(fullPath);
            // A missing path and an element that is not an IAttribute both give null, so callers
            // cannot tell the two cases apart.
            if (element != null && element is IAttribute)
            {
                attribute = element as IAttribute;
            }
            else
            {
                attribute = null;
            }
            return attribute;
        }

        #region IParametersManagerPort Members
        public IAttribute BuildConstantAttribute(string value, string typeId)
        {
            return this.parametersManagerBrick.BuildConstantAttribute(value, typeId);
        }

        public IOperation GetOperation(OperationSignature operationSignature)
        {
            return this.parametersManagerBrick.GetOperation(operationSignature);
        }

        public IList<OperationSignature> SupportedOperations
        {
            get
            {
                return this.parametersManagerBrick.GetSupportedOperations();
            }
        }

        public IList<IModelDescriptor> GetModelDescriptors()
        {
            return this.parametersManagerBrick.GetModelDescriptors();
        }

        public IModelDescriptor GetModelDescriptor(string modelId)
        {
            return this.parametersManagerBrick.GetModelDescriptor(modelId);
        }

        public IList<IModel> GetModels()
        {
            return this.parametersManagerBrick.GetModels();
        }

        public IModel GetModel(string modelId)
        {
            return this.parametersManagerBrick.GetModel(modelId);

        }

        public IElement GetElement(string elementFullPath)
        {
            return this.parametersManagerBrick.GetElement(elementFullPath);
        }

        /// <summary>
        /// Both lists go to the brick as they are; how file paths and data buffers are paired is
        /// decided there.
        /// </summary>
        public void LoadModelsFromFiles(IList<string> modelFilePathsList, IList<string> modelDataBuffersList)
        {
            this.parametersManagerBrick.LoadModelsFromFiles(modelFilePathsList, modelDataBuffersList);
        }

        public void LoadModelFromResource(string modelBuffer, string modelDataBuffer)
        {
            this.parametersManagerBrick.LoadModelFromResource(modelBuffer, modelDataBuffer);
        }

        /// <summary>
        /// Unlike the two-argument overload, which takes the model as a buffer, this one locates
        /// the model by module id and file path.
        /// </summary>
        public void LoadModelFromResource(string moduleId, string modelFilePath, string modelDataBuffer)
        {
            this.parametersManagerBrick.LoadModelFromResource(moduleId, modelFilePath, modelDataBuffer);
        }

        public void UnloadModel(string modelId)
        {
            this.parametersManagerBrick.UnloadModel(modelId);
        }

        public string SaveModelData(string modelId)
        {
            // Returns whatever string the brick's SaveModelDatas produces for the model id.
            return this.parametersManagerBrick.SaveModelDatas(modelId);
        }
        #endregion

        protected override void DoRelease()
        {
            // Clearing the event removes every subscriber at once, so a NotifyReleasing call after
            // this raises nothing.
            this.ParametersManagerReleasing = null;
        }

        #region IReleasable Members
        public event ParametersManagerReleasingHandler ParametersManagerReleasing;

        public void NotifyReleasing()
        {
            if (ParametersManagerReleasing != null)
            {
                ParametersManagerReleasing(this);
            }
        }
        #endregion
    }
}
