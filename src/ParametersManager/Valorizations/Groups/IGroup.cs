namespace ParametersManager.Valorizations.Groups
{
    using System.Collections.Generic;
    using ParametersManager.Descriptors;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Parameters;

    public delegate void GroupParameterHandler(IGroup group, IParameter parameter);

    public delegate void SubGroupHandler(IGroup group, IGroup subGroup);

    public delegate void GroupClearedHandler(IGroup group);

    public delegate void GroupModifiedStateHandler(IGroup group, bool modified);

    /// <summary>
    /// A list of parameters of the model's configurations, with sub-groups. Its content can be
    /// changed while the DTM runs; a persistent group keeps its content with the model data.
    /// </summary>
    public interface IGroup : IElement, IPersistent
    {
        event GroupParameterHandler OnParameterAdded;

        event GroupParameterHandler OnParameterRemoved;

        event SubGroupHandler OnSubGroupAdded;

        event SubGroupHandler OnSubGroupRemoved;

        event GroupClearedHandler OnGroupCleared;

        event GroupModifiedStateHandler OnGroupModifiedStateChange;

        /// <summary>Set by the persistence handlers once the group's content was reported.</summary>
        bool Persisted { get; set; }

        /// <summary>While false, content changes raise no event: callers set it back to true before their last change.</summary>
        bool EndModification { get; set; }

        IList<IParameter> GetParameters();

        IParameter GetParameter(string parameterId);

        Dictionary<string, IParameter> GetParametersByLocalId();

        IList<IGroup> GetSubgroups();

        IGroup GetSubgroup(string groupId);

        IExtendedAttribute GetAttribute(string attributeId);

        void AddParameter(IParameter parameter);

        bool RemoveParameter(IParameter parameter);

        bool RemoveParameter(string localId);

        void AddSubGroup(IGroup subGroup);

        bool RemoveSubGroup(IGroup subGroup);

        bool RemoveSubGroup(string subGroupId);

        void Clear();

        void Clear(bool notify);

        void AddParameter(IParameter parameter, string localId, bool notify = true);
    }
}
