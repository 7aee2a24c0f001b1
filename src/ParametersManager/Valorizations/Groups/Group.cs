namespace ParametersManager.Valorizations.Groups
{
    using System.Collections.Generic;
    using System.Linq;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Group read from a model file. Changes of its content leave it modified until ApplyChanges
    /// keeps them or CancelChanges restores the content it had before.
    /// </summary>
    public class Group : Element, IGroup
    {
        private readonly List<IParameter> parameters = new List<IParameter>();
        private readonly List<IGroup> subgroups = new List<IGroup>();
        private List<IParameter> appliedParameters = new List<IParameter>();
        private List<IGroup> appliedSubgroups = new List<IGroup>();
        private bool modified;

        public Group(string myId, bool isPersistent)
            : base(myId)
        {
            this.IsPersistent = isPersistent;
            this.EndModification = true;
        }

        public event GroupParameterHandler OnParameterAdded;

        public event GroupParameterHandler OnParameterRemoved;

        public event SubGroupHandler OnSubGroupAdded;

        public event SubGroupHandler OnSubGroupRemoved;

        public event GroupClearedHandler OnGroupCleared;

        public event GroupModifiedStateHandler OnGroupModifiedStateChange;

        public override string Kind => AttributsConstants.GroupKind;

        public bool IsPersistent { get; }

        public bool Persisted { get; set; }

        public bool EndModification { get; set; }

        public bool Modified => this.modified;

        public IList<IParameter> GetParameters()
        {
            lock (this.parameters)
            {
                return this.parameters.ToList();
            }
        }

        public IParameter GetParameter(string parameterId)
        {
            return this.GetParameters().FirstOrDefault(p => p.Id == parameterId);
        }

        public Dictionary<string, IParameter> GetParametersByLocalId()
        {
            Dictionary<string, IParameter> byId = new Dictionary<string, IParameter>();
            foreach (IParameter parameter in this.GetParameters())
            {
                byId[parameter.Id] = parameter;
            }
            return byId;
        }

        public IList<IGroup> GetSubgroups()
        {
            lock (this.parameters)
            {
                return this.subgroups.ToList();
            }
        }

        public IGroup GetSubgroup(string groupId)
        {
            return this.GetSubgroups().FirstOrDefault(g => g.Id == groupId);
        }

        public IExtendedAttribute GetAttribute(string attributeId)
        {
            return this.GetChild(AttributsConstants.AttributeKind + KindSeparator + attributeId) as IExtendedAttribute;
        }

        public void AddAttribute(Attribute attribute)
        {
            this.AddChild(attribute);
        }

        public void AddParameter(IParameter parameter)
        {
            lock (this.parameters)
            {
                this.parameters.Add(parameter);
            }
            this.Changed();
            if (this.EndModification)
            {
                this.OnParameterAdded?.Invoke(this, parameter);
            }
        }

        public bool RemoveParameter(IParameter parameter)
        {
            bool removed;
            lock (this.parameters)
            {
                removed = this.parameters.Remove(parameter);
            }
            if (removed)
            {
                this.Changed();
                if (this.EndModification)
                {
                    this.OnParameterRemoved?.Invoke(this, parameter);
                }
            }
            return removed;
        }

        /// <summary>Removes the parameter known by this local id; false when the group has none.</summary>
        public bool RemoveParameter(string localId)
        {
            IParameter parameter;
            return this.GetParametersByLocalId().TryGetValue(localId, out parameter) && this.RemoveParameter(parameter);
        }

        public void AddSubGroup(IGroup subGroup)
        {
            lock (this.parameters)
            {
                this.subgroups.Add(subGroup);
            }
            if (subGroup is Group child && child.Parent == null)
            {
                this.AddChild(child);
            }
            this.Changed();
            if (this.EndModification)
            {
                this.OnSubGroupAdded?.Invoke(this, subGroup);
            }
        }

        public bool RemoveSubGroup(IGroup subGroup)
        {
            bool removed;
            lock (this.parameters)
            {
                removed = this.subgroups.Remove(subGroup);
            }
            if (removed)
            {
                if (subGroup.Parent == this)
                {
                    this.RemoveChild(subGroup);
                }
                this.Changed();
                if (this.EndModification)
                {
                    this.OnSubGroupRemoved?.Invoke(this, subGroup);
                }
            }
            return removed;
        }

        public bool RemoveSubGroup(string subGroupId)
        {
            IGroup subGroup = this.GetSubgroup(subGroupId);
            return subGroup != null && this.RemoveSubGroup(subGroup);
        }

        /// <summary>Removes every parameter and sub-group.</summary>
        public void Clear()
        {
            lock (this.parameters)
            {
                this.parameters.Clear();
                this.subgroups.Clear();
            }
            this.Changed();
            if (this.EndModification)
            {
                this.OnGroupCleared?.Invoke(this);
            }
        }

        /// <summary>
        /// Adds the parameter; the group knows its parameters by their ids, which is the local id
        /// every caller gives. The added event is raised only when notify is true.
        /// </summary>
        public void AddParameter(IParameter parameter, string localId, bool notify = true)
        {
            bool endModification = this.EndModification;
            this.EndModification = endModification && notify;
            try
            {
                this.AddParameter(parameter);
            }
            finally
            {
                this.EndModification = endModification;
            }
        }

        /// <summary>Removes every parameter and sub-group; the cleared event is raised only when notify is true.</summary>
        public void Clear(bool notify)
        {
            bool endModification = this.EndModification;
            this.EndModification = endModification && notify;
            try
            {
                this.Clear();
            }
            finally
            {
                this.EndModification = endModification;
            }
        }

        /// <summary>Keeps the current content; the group is no longer modified.</summary>
        public bool ApplyChanges()
        {
            lock (this.parameters)
            {
                this.appliedParameters = this.parameters.ToList();
                this.appliedSubgroups = this.subgroups.ToList();
            }
            this.SetModified(false);
            return true;
        }

        /// <summary>Restores the content kept by the last ApplyChanges, or the one loaded.</summary>
        public bool CancelChanges()
        {
            lock (this.parameters)
            {
                this.parameters.Clear();
                this.parameters.AddRange(this.appliedParameters);
                this.subgroups.Clear();
                this.subgroups.AddRange(this.appliedSubgroups);
            }
            this.SetModified(false);
            return true;
        }

        /// <summary>Makes the current content the one loaded, as a model load does.</summary>
        internal void MarkLoaded()
        {
            this.ApplyChanges();
        }

        private void Changed()
        {
            this.SetModified(true);
        }

        private void SetModified(bool value)
        {
            if (this.modified != value)
            {
                this.modified = value;
                this.OnGroupModifiedStateChange?.Invoke(this, value);
            }
        }
    }
}
