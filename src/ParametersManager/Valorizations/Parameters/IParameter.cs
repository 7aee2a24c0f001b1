namespace ParametersManager.Valorizations.Parameters
{
    using System.Collections.Generic;
    using ParametersManager.Valorizations.Attributes;

    /// <summary>
    /// A parameter of a configuration: a named set of attributes ("ATB#id" children).
    /// </summary>
    public interface IParameter : IElement
    {
        /// <summary>Id of the template the model file names for it, e.g. "device parameter".</summary>
        string TemplateId { get; }

        /// <summary>True when its values are kept with the model data.</summary>
        bool Persisted { get; set; }

        IExtendedAttribute GetAttribute(string attributeId);

        Dictionary<string, IExtendedAttribute> GetAttributes();

        bool HasAttribute(string attributeId);

        string GetAttributeValue(string attributeId);

        bool SetAttributeValue(string attributeId, string attributeValue);

        bool SetAttributeValue(string attributeId, string attributeValue, bool persistedValueChanged);
    }
}
