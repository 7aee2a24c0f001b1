namespace ParametersManager.Descriptors.Parameters
{
    using System.Collections.Generic;
    using ParametersManager.Valorizations.Attributes;

    /// <summary>
    /// Descriptor read from a model file's Parameter element.
    /// </summary>
    public class ParameterDescriptor : IParameterDescriptor
    {
        public ParameterDescriptor(string id, string templateId, bool persisted)
        {
            this.Id = id;
            this.TemplateId = templateId;
            this.Persisted = persisted;
            this.Attributes = new List<Attribute>();
        }

        public string Id { get; }

        public string TemplateId { get; }

        public bool Persisted { get; }

        public IList<Attribute> Attributes { get; }
    }
}
