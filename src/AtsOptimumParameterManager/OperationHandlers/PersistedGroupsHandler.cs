using System.Collections.Generic;
using AtsOptimumParameterManager.Properties;
using RENLAVO.FM;
using KernelInterfaces.Architecture;
using ParametersManager.Architecture;
using ParametersManager.Descriptors;
using ParametersManager.Valorizations.Groups;
using ParametersManager.Valorizations.Model;
using ParametersManager.Valorizations.Parameters;

namespace AtsOptimumParameterManager.OperationHandlers
{
    /// <summary>
    /// Handles saving persisted groups after parameter changed.
    /// </summary>
    public class PersistedGroupsHandler : BaseHandler
    {
        /// <summary>
        /// The list of all persisted groups
        /// </summary>
        private readonly List<IGroup> _persistedGroupList;

        /// <summary>
        /// Standard constructor.
        /// </summary>
        /// <param name="pmBrick">Parameters Manager Brick</param>
        public PersistedGroupsHandler(ParametersManagerBrick pmBrick)
            : base(pmBrick)
        {
            // The list guards against subscribing twice when InitializeHandler runs more than
            // once.
            _persistedGroupList = new List<IGroup>();
        }

        /// <summary>
        /// Activates all persisted group monitoring
        /// </summary>
        public override void InitializeHandler()
        {
            ApplyGroupPersistence();
        }

        /// <summary>
        /// Find persisted groups founded in model and start monitoring
        /// </summary>
        private void ApplyGroupPersistence()
        {
            // Any failure stops the scan part way. Groups already added keep their subscriptions.
            try
            {
                IModel deviceParamMdl = PmBrickInstance.GetModel("DeviceParameters");

                if (deviceParamMdl != null)
                {
                    var groupList = deviceParamMdl.GetGroups();
                    foreach (var group in groupList)
                    {
                        IPersistent persitentObject = group;
                        // Add group to list for monitoring only if it has persistent attribute 
                        // and not already existed in persisted group list
                        if ( persitentObject.IsPersistent && !_persistedGroupList.Contains(group))
                        {
                            // Add group to the persisted list.
                            _persistedGroupList.Add(group);

                            //Set persisted to false as we want to save first time also.
                            group.Persisted = false;

                            // Start monitoring for add / delete events
                            group.OnParameterAdded += ParameterAddOrRemoved;
                            // The same handler serves both add and remove; the event kind is not
                            // distinguished.
                            group.OnParameterRemoved += ParameterAddOrRemoved;
                            group.OnSubGroupAdded += SubGroupAddOrRemoved;
                            group.OnSubGroupRemoved += SubGroupAddOrRemoved;
                            group.OnGroupCleared += GroupCleared;

                        }
                    }
                }
            }
            catch (System.Exception)
            {
            }
        }

        /// <summary>
        /// Stops all subscribed group events
        /// </summary>
        public override void ReleaseHandler()
        {
            // The list is emptied, so a later InitializeHandler subscribes the groups again.
            if (_persistedGroupList != null)
            {
                foreach (var group in _persistedGroupList)
                {
                    // Stop monitoring for add / delete events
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
        /// Group cleared event of the associated group.
        /// </summary>
        /// <param name="group">Affected group</param>
        private void GroupCleared(IGroup group)
        {
            UpdateGroupPersistence(group);
        }

        /// <summary>
        /// Sub group added/removed event of the associated group.
        /// </summary>
        // ReSharper disable once InconsistentNaming
        private void SubGroupAddOrRemoved(IGroup group, IGroup subGroup)
        {
            UpdateGroupPersistence(group);
        }

        /// <summary>
        /// Parameter added/removed event of the associated group.
        /// </summary>
        private void ParameterAddOrRemoved(IGroup group, IParameter parameter)
        {
            UpdateGroupPersistence(group);
        }

        /// <summary>
        /// Groups indicating the change of sub group list.
        /// </summary>
        /// <param name="group"></param>
        private void UpdateGroupPersistence(IGroup group)
        {
            // Events with a null group are ignored and send no notification.
            if (group != null)
            {
                group.Persisted = true;

                //Notify events to FDT
                NotifyToFDTOnParameterChanged();
            }
        }

        /// <summary>
        /// Notification to FDT that the device parameters changed.
        /// </summary>
        private void NotifyToFDTOnParameterChanged()
        {
            try
            {
                // On Save, device's parameters are modified, so sends OnParameterChanged event regardless of other tasks
                if (Kernel.DtmMode == DtmMode.STANDALONE)
                {
                    // The OnParameterChanged event is raised only in standalone mode. The data set
                    // state below is set in every mode.
                    Kernel.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
                }

                // Set DataSetState as VALID_MODIFIED
                var attr = GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DeviceConfigurationStatus|ATB#DataSetState.Value");
                // The state is written as a string on every change, even when it is already
                // VALID_MODIFIED.
                attr?.ChangeFromString(this, "VALID_MODIFIED", true);
            }
            catch (System.Exception)
            {
            }
        }
    }
}
