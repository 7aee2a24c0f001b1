namespace CommonDtmComponent.DtmOperations
{
    using System;
    using System.Collections.Generic;
    using CommonDtmInterfaces;
    using KernelInterfaces.Architecture;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Groups;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// It will persist all the persistent groups of the device parameters model.
    /// </summary>
    public class DtmGroupPersistenceHandler : IDtmGroupPersistenceHandler
    {
        #region Field

        /// <summary>
        /// The base handler manager
        /// </summary>
        private IBaseHandlerManager _baseHandlerManager;

        /// <summary>
        /// A list for persisted groups
        /// </summary>
        private List<IGroup> _persistedGroupList;

        /// <summary>
        /// Initializes a new instance of the DtmGroupPersistenceHandler class.
        /// </summary>
        /// <param name="baseHandlerManager">The base handler manager.</param>
        public DtmGroupPersistenceHandler(IBaseHandlerManager baseHandlerManager)
        {
            this._baseHandlerManager = baseHandlerManager;
            this._persistedGroupList = new List<IGroup>();
        }
        #endregion

        #region Public methods

        /// <summary>
        /// Applies the group persistence to all the persistent groups of the model
        /// </summary>
        public virtual void ApplyGroupPersistence()
        {
            try
            {
                // GetParametersManagerBrick is not checked for null; a null result throws, and the
                // exception is swallowed like any other.
                var groupModel = this._baseHandlerManager.GetParametersManagerBrick().GetModel(this.ModelId);
                if (groupModel != null)
                {
                    foreach (var group in groupModel.GetGroups())
                    {
                        // Groups already in the list are skipped, so calling this again only
                        // subscribes to groups that are new persistent groups and never adds a
                        // handler twice.
                        if (group.IsPersistent && !this._persistedGroupList.Contains(group))
                        {
                            this._persistedGroupList.Add(group);
                            // Persisted is reset to false only when a group is first tracked; any
                            // later structural change sets it back to true.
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
            {
            }
        }
        #endregion

        #region Handler methods

        /// <summary>
        /// Initializes the handler.
        /// </summary>
        public void InitializeHandler()
        {
            this.ApplyGroupPersistence();
        }

        /// <summary>
        /// Release Handler
        /// </summary>
        public void ReleaseHandler()
        {
            try
            {
                // The list is null after a previous release, so a second call does nothing.
                if (this._persistedGroupList != null)
                {
                    foreach (IGroup group in this._persistedGroupList)
                    {
                        group.OnParameterAdded -= ParameterAddOrRemoved;
                        group.OnParameterRemoved -= ParameterAddOrRemoved;
                        group.OnSubGroupAdded -= SubGroupAddOrRemoved;
                        group.OnSubGroupRemoved -= SubGroupAddOrRemoved;
                        group.OnGroupCleared -= GroupCleared;
                    }
                }

                this._persistedGroupList?.Clear();

                // After release, ApplyGroupPersistence throws on the null list and swallows the
                // exception, so it cannot start tracking groups again.
                this._persistedGroupList = null;
            }
            catch (Exception)
            {
            }
        }
        #endregion Handler methods

        #region Protected methods

        /// <summary>
        /// Gets the model identifier.
        /// </summary>
        protected virtual string ModelId
        {
            // Subclasses override this to track persistent groups of a different parameter model.
            get
            {
                return "DeviceParameters";
            }
        }
        #endregion

        #region Private methods

        /// <summary>
        /// Groups the cleared.
        /// </summary>
        /// <param name="group">The group.</param>
        private void GroupCleared(IGroup group)
        {
            this.UpdateGroupPersistence(group);
        }

        /// <summary>
        /// Subs the group added or removed.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="subGroup">The sub group.</param>
        private void SubGroupAddOrRemoved(IGroup group, IGroup subGroup)
        {
            this.UpdateGroupPersistence(group);
        }

        /// <summary>
        /// Parameters the add or removed.
        /// </summary>
        /// <param name="group">The group.</param>
        /// <param name="parameter">The parameter.</param>
        private void ParameterAddOrRemoved(IGroup group, IParameter parameter)
        {
            this.UpdateGroupPersistence(group);
        }

        /// <summary>
        /// Updates the group persistence.
        /// </summary>
        /// <param name="group">The group.</param>
        private void UpdateGroupPersistence(IGroup group)
        {
            // Any change to parameters or subgroups, or clearing a group, marks it persisted and
            // raises the notification again on each event.
            if (group != null)
            {
                group.Persisted = true;
                this.NotifyToFDTOnParameterChanged();
            }
        }

        /// <summary>
        /// Notify the OnParameterChanged message and change the few attribute values on group persistence.
        /// </summary>
        private void NotifyToFDTOnParameterChanged()
        {
            try
            {
                // The FDT OnParameterChanged event is sent only when DtmMode is Off; the data set
                // state is updated in every mode.
                if (this._baseHandlerManager.KernelInstance.DtmMode == DtmMode.Off)
                {
                    this._baseHandlerManager.KernelInstance.ServicesManager.NotifyEvent("OnParameterChanged", "<OnParameterChanged/>");
                }

                var attribute = this._baseHandlerManager.GetExtraDataParameterManagerPort()?.GetAttribute("MDL#Environment|CFG#States|CFG#ApplicativeStates|PRM#DeviceConfigurationStatus|ATB#DataSetState.Value");
                if (attribute != null)
                {
                    // The data set state is set to VALID_MODIFIED so the configuration is flagged
                    // as changed from its last saved state.
                    attribute.ChangeFromString(this, "VALID_MODIFIED", true);
                }
            }
            catch (Exception)
            {
            }
        }
        #endregion
    }
}
