namespace ParametersManager.Valorizations.Configurations
{
    using System.Collections.Generic;
    using ParametersManager.Descriptors;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// A configuration of a model: parameters, attributes and sub-configurations.
    /// </summary>
    public interface IConfiguration : IElement, IPersistent
    {
        /// <summary>Ids of the parameter attributes that are saved; null means all of them.</summary>
        IList<string> PersistentParameterAttributes { get; }

        IParameter GetParameter(string parameterId);

        IList<IParameter> GetParameters();

        IConfiguration GetSubConfiguration(string configurationId);

        IExtendedAttribute GetAttribute(string attributeId);
    }
}
