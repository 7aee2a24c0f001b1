using System.Collections.Generic;
using ArchitectureLayer.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Valorizations.Attributes;

namespace GUILibraryInterfaces.UIPresenter
{
    /// <summary>
    /// Links a business presenter to data of the kernel: each link names an attribute by its global
    /// path ("domain#module#parameter model brick|MDL#...|ATB#..."), and the presenter is told its
    /// value at once and on each change, through NotificationLinkedDataHasChanged with the link's id.
    /// </summary>
    public class DataLinker
    {
        private readonly BusinessPresenter presenter;
        private readonly IKernel kernel;
        private readonly Dictionary<object, KeyValuePair<IAttribute, IAttributeValueChangedHandler>> links = new Dictionary<object, KeyValuePair<IAttribute, IAttributeValueChangedHandler>>();

        public DataLinker(BusinessPresenter presenter, IKernel kernel)
        {
            this.presenter = presenter;
            this.kernel = kernel;
        }

        /// <summary>Links the id to the attribute of the path, in place of its former link; false when no attribute has that path.</summary>
        public bool RegisterLink(object objectId, string globalDataPath)
        {
            UnRegisterLink(objectId);
            int separator = globalDataPath?.IndexOf('|') ?? -1;
            if (separator < 0)
            {
                return false;
            }
            ParametersManagerBrick model = kernel?.ElementsProvider.GetElement<ParametersManagerBrick>(globalDataPath.Substring(0, separator));
            IAttribute attribute = model?.parameterManagerPort.GetAttribute(globalDataPath.Substring(separator + 1));
            if (attribute == null)
            {
                return false;
            }
            IAttributeValueChangedHandler handler = (sender, changed) => presenter.NotificationLinkedDataHasChanged(objectId, changed.AsObject());
            lock (links)
            {
                links[objectId] = new KeyValuePair<IAttribute, IAttributeValueChangedHandler>(attribute, handler);
            }
            attribute.ValueChanged += handler;
            presenter.NotificationLinkedDataHasChanged(objectId, attribute.AsObject());
            return true;
        }

        public void UnRegisterLink(object objectId)
        {
            KeyValuePair<IAttribute, IAttributeValueChangedHandler> link;
            lock (links)
            {
                if (objectId == null || !links.TryGetValue(objectId, out link))
                {
                    return;
                }
                links.Remove(objectId);
            }
            link.Key.ValueChanged -= link.Value;
        }

        public void UnRegisterAllLinks()
        {
            List<object> ids;
            lock (links)
            {
                ids = new List<object>(links.Keys);
            }
            ids.ForEach(UnRegisterLink);
        }
    }
}
