using KernelInterfaces.Architecture;
using ParametersManager;
using ParametersManager.Architecture;
using ParametersManager.Descriptors;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Parameters;
using System;
using System.Collections.Generic;

namespace AtsBasicParameterManager.OperationHandlers
{
    /// <summary>
    /// The class PersistedGroupsHandler which handles the monitoring of persisted groups and updating FDT
    /// when parameters are modified.
    /// </summary>
    public class PersistedGroupsHandler : BaseHandler
    {
        private readonly List<IGroup> _persistedGroupList;

        /// <summary>
        /// Initialize a new instance of class <see cref="PersistedGroupsHandler"/>.
        /// </summary>
        /// <param name="pmBrick">The Parameter Manager Brick object.</param>
        public PersistedGroupsHandler(ParametersManagerBrick pmBrick) : base(pmBrick)
        {
            _persistedGroupList = new List<IGroup>();
        }

        /// <summary>
        /// Initializes the handler.
        /// </summary>
        public override void InitializeHandler()
        {
            ApplyGroupPersistence();
        }

        /// <summary>
        /// Applies the persistence to persisted groups.
        /// </summary>
        private void ApplyGroupPersistence()
        {
            try
            {
                var deviceParamModel = PmBrickInstance.GetModel("DeviceParameters");
                if (deviceParamModel != null)
                {
                    foreach (var group in deviceParamModel.GetGroups())
                    {
                        // The cast assumes every group implements IPersistent, otherwise the catch
                        // ends the scan for all remaining groups. The Contains check keeps a
                        // repeated initialization from subscribing the same group twice.
                        if (((IPersistent)group).IsPersistent && !_persistedGroupList.Contains(group))
                        {
                            _persistedGroupList.Add(group);
                            // The flag is reset at start-up, so only changes made afterwards mark
                            // a group as persisted.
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
            catch (Exception)
            { }
        }

        /// <summary>
        /// Unregisters the events.
        /// </summary>
        public override void ReleaseHandler()
        {
            // The list is emptied, so a later initialization subscribes the groups again.
            if (_persistedGroupList != null)
            {
                foreach (var group in _persistedGroupList)
                {
                    group.OnParameterAdded -= ParameterAddOrRemoved;
                    group.OnParameterRemoved -= ParameterAddOrRemoved;
                    group.OnSubGroupAdded -= SubGroupAddOrRemoved;
                    group.OnSubGroupRemoved -= SubGroupAddOrRemoved;
                    group.OnGroupCleared -= GroupCleared;
                }
                _persistedGroupList.Clear();
            }
        }

        /// <summary>
        /// Changes the group persistence.
        /// </summary>
        /// <param name="group">The group whose persistence has to be changed.</param>
        private void GroupCleared(IGroup group)
        {
            UpdateGroupPersistence(group);
        }

        /// <summary>
        /// Changes the group persistence.
        /// </summary>
        /// <param name="group">The Group.</param>
        /// <param name="subGroup">The Sub Group.</param>
        private void SubGroupAddOrRemoved(IGroup group, IGroup subGroup)
        {
            UpdateGroupPersistence(group);
        }

        /// <summary>
        /// Changes the group persistence.
        /// </summary>
        /// <param name="group">The Group.</param>
        /// <param name="parameter">The Parameter.</param>
        private void ParameterAddOrRemoved(IGroup group, IParameter parameter)
        {
            UpdateGroupPersistence(group);
        }

        /// <summary>
        /// Updates the group's persistence.
        /// </summary>
        /// <param name="group">The Group.</param>
        private void UpdateGroupPersistence(IGroup group)
        {
            if (group != null)
            {
                // Any structural change to a group (adding or removing a parameter or sub-group,
                // or clearing it) marks it as persisted and reports it to the host.
                group.Persisted = true;

                NotifyToFDTOnParameterChanged();
            }
        }

        /// <summary>
        /// Notifies to FDT On parameter changed.
        /// </summary>
        private void NotifyToFDTOnParameterChanged()
        {
            try
            {
                // The host event is raised only in the default DtmMode, but the data set state is
                // set to modified in every mode.
                if (Kernel.DtmMode == default(DtmMode))
                {
                    Kernel.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
                }

                string fullPath = "MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DeviceConfigurationStatus|ATB#DataSetState.Value";

                var dataSetStateAttrib = GetExtraDataParameterManagerPort()?.GetAttribute(fullPath);
                dataSetStateAttrib?.ChangeFromString(this, "VALID_MODIFIED",
                    true);
            }
            catch (Exception)
            { }
        }
    }
}
