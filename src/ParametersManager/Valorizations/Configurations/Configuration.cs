namespace ParametersManager.Valorizations.Configurations
{
    using System.Collections.Generic;
    using System.Linq;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Configuration read from a model file.
    /// </summary>
    public class Configuration : Element, IConfiguration
    {
        public Configuration(string myId, bool isPersistent, IList<string> persistentParameterAttributes)
            : base(myId)
        {
            this.IsPersistent = isPersistent;
            this.PersistentParameterAttributes = persistentParameterAttributes;
        }

        public override string Kind => AttributsConstants.ConfigurationKind;

        public bool IsPersistent { get; }

        public IList<string> PersistentParameterAttributes { get; }

        public void Add(Element child)
        {
            this.AddChild(child);
        }

        public IParameter GetParameter(string parameterId)
        {
            return this.GetChild(AttributsConstants.ParameterKind + KindSeparator + parameterId) as IParameter;
        }

        public IList<IParameter> GetParameters()
        {
            return this.ChildrenOf<IParameter>().ToList();
        }

        public IConfiguration GetSubConfiguration(string configurationId)
        {
            return this.GetChild(AttributsConstants.ConfigurationKind + KindSeparator + configurationId) as IConfiguration;
        }

        public IList<IConfiguration> GetSubConfigurations()
        {
            return this.ChildrenOf<IConfiguration>().ToList();
        }

        public IExtendedAttribute GetAttribute(string attributeId)
        {
            return this.GetChild(AttributsConstants.AttributeKind + KindSeparator + attributeId) as IExtendedAttribute;
        }

        public IList<IExtendedAttribute> GetAttributes()
        {
            return this.ChildrenOf<IExtendedAttribute>().ToList();
        }
    }
}
