namespace ParametersManager.Valorizations.Model
{
    using System.Collections.Generic;
    using System.Linq;
    using ParametersManager.Descriptors.Model;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Groups;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Model read from a model file; it answers the paths below it ("CFG#A|PRM#B|ATB#value").
    /// </summary>
    public partial class Model : Element, IModel, IModelDescriptor
    {
        private string pmId;

        public Model(string myId, string mySource)
            : base(myId)
        {
            this.Source = mySource;
            this.DataTypeIds = new List<string>();
        }

        public override string Kind => AttributsConstants.ModelKind;

        public override string PMId => this.pmId;

        public string Source { get; }

        public IList<string> DataTypeIds { get; }

        internal void SetPMId(string parametersManagerId)
        {
            this.pmId = parametersManagerId;
        }

        public void Add(Element child)
        {
            this.AddChild(child);
        }

        public IConfiguration GetConfiguration(string configurationId)
        {
            return this.GetChild(AttributsConstants.ConfigurationKind + KindSeparator + configurationId) as IConfiguration;
        }

        public IList<IConfiguration> GetConfigurations()
        {
            return this.ChildrenOf<IConfiguration>().ToList();
        }

        public IGroup GetGroup(string groupId)
        {
            Queue<IGroup> toVisit = new Queue<IGroup>(this.GetGroups());
            while (toVisit.Count > 0)
            {
                IGroup group = toVisit.Dequeue();
                if (group.Id == groupId)
                {
                    return group;
                }
                foreach (IGroup subGroup in group.GetSubgroups())
                {
                    toVisit.Enqueue(subGroup);
                }
            }
            return null;
        }

        public IList<IGroup> GetGroups()
        {
            return this.ChildrenOf<IGroup>().ToList();
        }

        public Dictionary<Parameter, Dictionary<string, Parameter>> GetLinkedParametersWithCustomAttribute()
        {
            var linkedParameters = new Dictionary<Parameter, Dictionary<string, Parameter>>();
            Queue<IConfiguration> toVisit = new Queue<IConfiguration>(this.GetConfigurations());
            while (toVisit.Count > 0)
            {
                IConfiguration configuration = toVisit.Dequeue();
                foreach (Parameter parameter in configuration.GetParameters().OfType<Parameter>())
                {
                    foreach (KeyValuePair<string, IExtendedAttribute> attribute in parameter.GetAttributes())
                    {
                        if (attribute.Value.Parent is Parameter owner && owner != parameter)
                        {
                            if (!linkedParameters.TryGetValue(parameter, out Dictionary<string, Parameter> links))
                            {
                                linkedParameters[parameter] = links = new Dictionary<string, Parameter>();
                            }
                            links[attribute.Key] = owner;
                        }
                    }
                }
                foreach (IConfiguration subConfiguration in (configuration as Configuration)?.GetSubConfigurations() ?? new List<IConfiguration>())
                {
                    toVisit.Enqueue(subConfiguration);
                }
            }
            return linkedParameters;
        }

        /// <summary>Walks a path below the model, e.g. "CFG#A|PRM#B"; null when a step is unknown.</summary>
        public IElement Find(IEnumerable<string> keys)
        {
            IElement current = this;
            foreach (string key in keys)
            {
                current = current?.GetChild(key);
            }
            return current;
        }

        public IElement Find(string relativePath)
        {
            return this.Find(relativePath.Split(PathSeparator));
        }
    }
}
