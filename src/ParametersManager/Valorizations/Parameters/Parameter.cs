namespace ParametersManager.Valorizations.Parameters
{
    using System.Collections.Generic;
    using ParametersManager.Valorizations.Attributes;

    /// <summary>
    /// Parameter read from a model file; its attribute values are read and written as text.
    /// </summary>
    public class Parameter : Element, IParameter
    {
        private readonly Dictionary<string, IExtendedAttribute> linkedAttributes = new Dictionary<string, IExtendedAttribute>();

        public Parameter(string myId, string myTemplateId, bool persisted)
            : base(myId)
        {
            this.TemplateId = myTemplateId;
            this.Persisted = persisted;
        }

        public override string Kind => AttributsConstants.ParameterKind;

        public string TemplateId { get; }

        public bool Persisted { get; set; }

        public void AddAttribute(Attribute attribute)
        {
            this.AddChild(attribute);
        }

        /// <summary>Makes another parameter's attribute answer here under attributeId.</summary>
        public void AddLinkedAttribute(string attributeId, IExtendedAttribute attribute)
        {
            lock (this.linkedAttributes)
            {
                this.linkedAttributes[attributeId] = attribute;
            }
        }

        /// <summary>True when some of its attributes belong to another parameter.</summary>
        public bool HasLinkedAttributes()
        {
            lock (this.linkedAttributes)
            {
                return this.linkedAttributes.Count > 0;
            }
        }

        /// <summary>Its own attribute of that id, else the attribute linked under that id; null if none.</summary>
        public IExtendedAttribute GetAttribute(string attributeId)
        {
            return this.GetChild(AttributsConstants.AttributeKind + KindSeparator + attributeId) as IExtendedAttribute;
        }

        /// <summary>A child of its own, else the linked attribute of that key (a path reaches it too).</summary>
        public override IElement GetChild(string childKey)
        {
            IElement child = base.GetChild(childKey);
            string prefix = AttributsConstants.AttributeKind + KindSeparator;
            if (child == null && childKey != null && childKey.StartsWith(prefix, System.StringComparison.Ordinal))
            {
                lock (this.linkedAttributes)
                {
                    this.linkedAttributes.TryGetValue(childKey.Substring(prefix.Length), out IExtendedAttribute attribute);
                    child = attribute;
                }
            }
            return child;
        }

        public Dictionary<string, IExtendedAttribute> GetAttributes()
        {
            Dictionary<string, IExtendedAttribute> attributes;
            lock (this.linkedAttributes)
            {
                attributes = new Dictionary<string, IExtendedAttribute>(this.linkedAttributes);
            }
            foreach (IExtendedAttribute attribute in this.ChildrenOf<IExtendedAttribute>())
            {
                attributes[attribute.Id] = attribute;
            }
            return attributes;
        }

        public virtual bool HasAttribute(string attributeId)
        {
            return this.GetAttribute(attributeId) != null;
        }

        /// <summary>The attribute's text, null for an unknown id.</summary>
        public virtual string GetAttributeValue(string attributeId)
        {
            return this.GetAttribute(attributeId)?.AsString();
        }

        public virtual bool SetAttributeValue(string attributeId, string attributeValue)
        {
            return this.SetAttributeValue(attributeId, attributeValue, true);
        }

        /// <summary>False for an unknown id or a value the attribute refuses.</summary>
        public virtual bool SetAttributeValue(string attributeId, string attributeValue, bool persistedValueChanged)
        {
            IExtendedAttribute attribute = this.GetAttribute(attributeId);
            return attribute != null && attribute.ChangeFromString(this, attributeValue, persistedValueChanged);
        }
    }
}
