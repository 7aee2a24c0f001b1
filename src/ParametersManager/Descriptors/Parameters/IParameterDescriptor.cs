namespace ParametersManager.Descriptors.Parameters
{
    using System.Collections.Generic;
    using ParametersManager.Valorizations.Attributes;

    /// <summary>
    /// What a model file declares for one parameter: its id, template, persistence and the
    /// attributes already built from its XML element.
    /// </summary>
    public interface IParameterDescriptor
    {
        string Id { get; }

        string TemplateId { get; }

        bool Persisted { get; }

        IList<Attribute> Attributes { get; }
    }
}
