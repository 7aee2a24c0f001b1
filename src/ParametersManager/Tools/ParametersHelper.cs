namespace ParametersManager.Tools
{
    using System.Linq;
    using ParametersManager.Valorizations;
    using ParametersManager.Valorizations.Attributes;
    using ParametersManager.Valorizations.Configurations;
    using ParametersManager.Valorizations.Parameters;

    /// <summary>
    /// Finds the parameter an attribute belongs to, and the properties of its attributes.
    /// </summary>
    public static class ParametersHelper
    {
        /// <summary>The nearest parameter above the attribute (a property's attribute's parameter); null when none.</summary>
        public static IParameter GetRelatedParameterByAttribute(this IAttribute attribute)
        {
            IElement current = attribute?.Parent;
            while (current != null && !(current is IParameter))
            {
                current = current.Parent;
            }
            return current as IParameter;
        }

        /// <summary>
        /// The parameter of the configuration that holds the attribute, as its own or as a linked
        /// one; null when none does.
        /// </summary>
        public static IParameter GetParameterOfLinkedAttributed(IConfiguration configuration, IAttribute attribute)
        {
            if (configuration == null || attribute == null)
            {
                return null;
            }
            foreach (IParameter parameter in configuration.GetParameters())
            {
                if (parameter.GetAttributes().Values.Any(candidate => ReferenceEquals(candidate, attribute)))
                {
                    return parameter;
                }
            }
            return null;
        }

        /// <summary>A property of the attribute; when it has none of that id, the parameter's attribute of that id.</summary>
        public static IAttribute GetAttributeProperty(IParameter parameter, IAttribute attribute, string propertyId)
        {
            return attribute?.GetProperty(propertyId) ?? parameter?.GetAttribute(propertyId);
        }
    }
}
