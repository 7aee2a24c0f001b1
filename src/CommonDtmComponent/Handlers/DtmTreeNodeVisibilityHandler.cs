/*
 * Abstract base that shows or hides tree nodes according to the selected application or macro
 * configuration. Derived classes supply the key-to-nodes mapping, the IsInitialized flag and
 * SetFallBackPanel. InitializeHandler must run first, since it finds the extra-data parameters
 * manager through which SetNodeVisibility reaches each node's boolean attribute by path.
 * UpdateTreeviewNodesStatus marks each mapped node visible when its name appears in the selected
 * entry, then writes every node's visibility.
 */
using System.Collections.Generic;
using System.Linq;
using CommonDtmInterfaces;
using CommonDtmInterfaces.Handlers;
using CommonDtmShared.Handlers;
using RENLAVO.SysDev.Architecture;

namespace CommonDtmComponent.Handlers
{
    public abstract class DtmTreeNodeVisibilityHandler : IDtmTreeNodeVisibilityHandler
    {
        #region Protected Properties

        protected IBaseHandlerManager BaseHandlerManager;
        protected SystemDeviceBrick SystemDevice;
        protected ParametersManager.Architecture.ParametersManagerBrick ExtraDataParametersManager;

        #endregion

        #region Protected Abstract Properties

        protected abstract bool IsInitialized { get; set; }

        /// <summary>
        /// The key is a configuration name and the value lists the nodes that configuration shows.
        /// </summary>
        protected abstract Dictionary<string, List<TreeNodeData>> ApptMacroConfigSettingsMapping { get; set; }
        #endregion

        #region Protected Constructors

        protected DtmTreeNodeVisibilityHandler(IBaseHandlerManager baseHandlerManager)
        {
            BaseHandlerManager = baseHandlerManager;
        }

        #endregion
        #region Protected AbstractMethods

        protected abstract void
            SetFallBackPanel();

        #endregion

        #region IDtmResourceHandler Methods

        /// <summary>
        /// Initialize the handler by retrieving required references.
        /// </summary>
        public virtual void InitializeHandler()
        {
            SystemDevice = BaseHandlerManager.GetSystemDevice() as SystemDeviceBrick;

            // The extra-data manager is found by an element id built from the kernel's domain id.
            // Without a SystemDeviceBrick it stays null and updates write nothing, though
            // IsInitialized is still set.
            if (SystemDevice != null)
                ExtraDataParametersManager = SystemDevice.Kernel.ElementsProvider.GetElement(
                SystemDevice.Kernel.DomainId + "#DEV#Drive#DeviceModule.CD.ExtraData.ParameterModel") as
                ParametersManager.Architecture.ParametersManagerBrick;

            IsInitialized = true;
        }

        /// <summary>
        /// Release the handler by releasing the references to fields.
        /// </summary>
        public virtual void ReleaseHandler()
        {
            BaseHandlerManager = null;
            SystemDevice = null;
            IsInitialized = false;
            // Requires the derived mapping to be non-null.
            ApptMacroConfigSettingsMapping.Clear();
        }


        /// <summary>
        /// Update the treeview nodes status based changes done in app/macro parameter selection
        /// </summary>
        public void UpdateTreeviewNodesStatus(string selectedMacroConfig)
        {
            try
            {
                List<TreeNodeData> treeNodes = null;
                // The selected key is matched with exact, case-sensitive equality, and an unknown
                // key changes nothing; any exception during the update is swallowed.
                if (!string.IsNullOrEmpty(selectedMacroConfig) && ApptMacroConfigSettingsMapping != null)
                {
                    var inputNodeValues = ApptMacroConfigSettingsMapping.Where(x => x.Key == selectedMacroConfig)
                        .ToList();
                    if (inputNodeValues.Count > 0)
                    {
                        treeNodes = inputNodeValues[0].Value;
                        if (treeNodes != null)
                        {
                            // Copies every entry except 'DefaultNode' (in any case) into new
                            // TreeNodeData objects, matching names while ignoring case. For
                            // example, selecting an entry whose list holds 'Motor' makes every
                            // node named 'motor' visible across all entries and hides all the
                            // others.
                            var inputMacroConfigSettingsMapping = ApptMacroConfigSettingsMapping
                                .Where(kvp => !kvp.Key.Equals("DefaultNode", System.StringComparison.OrdinalIgnoreCase))
                                .ToDictionary(kvp => kvp.Key, kvp => kvp.Value.Select(node => new TreeNodeData
                                {
                                    NodePath = node.NodePath,
                                    NodeName = node.NodeName,
                                    IsVisible = treeNodes.Any(n => n.NodeName.Equals(node.NodeName, System.StringComparison.InvariantCultureIgnoreCase))
                                }).ToList());

                            if (this != null)
                                SetFallBackPanel();

                            foreach (var key in inputMacroConfigSettingsMapping)
                            {
                                if (ExtraDataParametersManager != null)
                                {
                                    // Get the respective parameter from Extra Data parameter manager and update the bool parameter
                                    foreach (var node in key.Value)
                                    {
                                        SetNodeVisibility(node);
                                    }
                                }
                            }
                        }
                    }
                }
            }

            catch (System.Exception)
            {
            }
        }


        /// <summary>
        /// The node path must resolve to a BooleanAttribute; a path that resolves to nothing is
        /// skipped. When the node should be visible and the attribute is already true, it is first
        /// set to false directly. The following ChangeFrom then moves it from false to true.
        /// </summary>
        protected void SetNodeVisibility(TreeNodeData node)
        {
            var parameter = ExtraDataParametersManager?.GetElement(node.NodePath) as ParametersManager.Valorizations.Attributes.IAttribute;
            if (parameter != null)
            {
                if (node.IsVisible && parameter.AsBoolean())
                {
                    ((ParametersManager.Valorizations.Attributes.BooleanAttribute)parameter).Value = false;
                }

                parameter.ChangeFrom(this, node.IsVisible, true);
            }
        }
        #endregion
    }
}
