using System;
using System.Collections.Generic;
using KernelInterfaces.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Descriptors;
using ParametersManager.Valorizations.Attributes;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace Ats48PlusParameterManager.OperationHandlers
{
    /// <summary>
    /// Tracks persistent groups of the device model and marks a group as persisted when its content
    /// changes.
    /// </summary>
    public class PersistedGroupsHandler : BaseHandler
    {
        private readonly List<IGroup> _persistedGroupList;
        
        /// <summary>
        /// Constructor of PersistedGroupsHandler
        /// </summary>
        /// <param name="pmBrick"></param>
        public PersistedGroupsHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            _persistedGroupList = new List<IGroup>();
        }

        /// <summary>
        /// Inherited by the derived handlers.
        /// </summary>
        public override void InitializeHandler()
        {
            ApplyGroupPersistence();
        }

        private void ApplyGroupPersistence()
        {
            try
            {
                IModel deviceParamModel = PmBrickInstance.GetModel("DeviceParameters");
                if (deviceParamModel != null)
                {
                    foreach (IGroup group in deviceParamModel.GetGroups())
                    {
                        // The cast throws if a group does not implement IPersistent; the catch
                        // then stops registering the rest. The Contains check stops a repeat call
                        // from subscribing twice.
                        if (((IPersistent) group).IsPersistent && !_persistedGroupList.Contains(group))
                        {
                            _persistedGroupList.Add(group);
                            // Starts unpersisted so that only a later change marks the group.
                            group.Persisted = false;
                            group.OnParameterAdded += ParameterAddOrRemoved;
                            group.OnParameterRemoved += ParameterAddOrRemoved;
                            group.OnSubGroupAdded += SubGroupAddOrRemoved;
                            group.OnSubGroupRemoved += SubGroupAddOrRemoved;
                            group.OnGroupCleared += GroupCleared;
                        }
                    }
                }
            }
            catch (Exception exception)
            {
                
            }
        }

        /// <summary>
        /// Unsubscribes from every event and empties the list, so a new ApplyGroupPersistence call
        /// registers the groups again.
        /// </summary>
        public override void ReleaseHandler()
        {
            if (_persistedGroupList != null)
            {
                foreach (IGroup grp in _persistedGroupList)
                {
                    grp.OnParameterAdded -= ParameterAddOrRemoved;
                    grp.OnParameterRemoved -= ParameterAddOrRemoved;
                    grp.OnSubGroupAdded -= SubGroupAddOrRemoved;
                    grp.OnSubGroupRemoved -= SubGroupAddOrRemoved;
                    grp.OnGroupCleared -= GroupCleared;
                }
                _persistedGroupList.Clear();
            }
        }

        /// <summary>
        /// Function to subscribe to group cleared event.
        /// </summary>
        /// <param name="group"></param>
        private void GroupCleared(IGroup group)
        {
            UpdateGroupPersistence(group);
        }

        /// <summary>
        /// Function to subscribe to sub group added or removed event.
        /// </summary>
        private void SubGroupAddOrRemoved(IGroup group, IGroup subGroup)
        {
            UpdateGroupPersistence(group);
        }

        /// <summary>
        /// Function to subscribe to parameter added or removed event.
        /// </summary>
        private void ParameterAddOrRemoved(IGroup group, IParameter parameter)
        {
            UpdateGroupPersistence(group);
        }

        /// <summary>
        /// Function to update the persistence of passed group.
        /// </summary>
        /// <param name="group"></param>
        private void UpdateGroupPersistence(IGroup group)
        {
            if (group != null)
            {
                group.Persisted = true;
                NotifyToFDTOnParameterChanged();
            }
        }
        /// <summary>
        /// Notification shall be raised to FDT frame for some customization abilities.
        /// </summary>
        private void NotifyToFDTOnParameterChanged()
        {
            try
            {
                // The frame event goes out only in stand-alone mode; the data-set state is updated
                // in every mode.
                if (Kernel.DtmMode == DtmMode.Stand_Alone)
                {
                    Kernel.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
                }

                const string dataSetPath =
                    "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DeviceConfigurationStatus|ATB#DataSetState.Value";
                IAttribute dataSetAttribute =
                    GetExtraDataParameterManagerPort()?.GetAttribute(dataSetPath);
                if (dataSetAttribute == null)
                    return;

                // A direct change rather than one through a link.
                dataSetAttribute.ChangeFromString(this, "VALID_MODIFIED", true); // It shall not to be based on Link.
            }
            catch (Exception exception)
            {
                
            }
        }

    }
}
