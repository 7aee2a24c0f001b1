namespace ParametersManager.Valorizations.Parameters
{
    using System;
    using ArchitectureLayer.Architecture;
    using ParametersManager.Descriptors.Parameters;
    using ParametersManager.Valorizations.Attributes;
    using Attribute = ParametersManager.Valorizations.Attributes.Attribute;

    /// <summary>
    /// Base of the parameter templates: a parameter built from a model file's descriptor, to
    /// which the template adds attributes held in code. The model's own attributes are applied,
    /// cancelled and compared with their persisted values here; templates add theirs.
    /// </summary>
    public abstract class CustomParameter : Parameter, ICustomParameter, IPersist
    {
        protected CustomParameter(IParameterDescriptor parameterDescriptor, IKernel kernel)
            : base(parameterDescriptor.Id, parameterDescriptor.TemplateId, parameterDescriptor.Persisted)
        {
            this.Kernel = kernel;
            foreach (Attribute attribute in parameterDescriptor.Attributes)
            {
                this.AddAttribute(attribute);
            }
        }

        public event EventHandler<AttributeChangedEventArgs> AttributeChanged;

        protected IKernel Kernel { get; }

        /// <summary>Set by templates once a value differs from its factory setting.</summary>
        public bool IsModifiedFromDefault { get; set; }

        protected virtual void NotifyAttributeChanged(string attributeId)
        {
            this.AttributeChanged?.Invoke(this, new AttributeChangedEventArgs(attributeId));
        }

        /// <summary>Changes a model attribute; the listeners of this parameter hear of it when its value moved.</summary>
        public override bool SetAttributeValue(string attributeId, string attributeValue, bool persistedValueChanged)
        {
            IExtendedAttribute attribute = this.GetAttribute(attributeId);
            string before = attribute?.AsString();
            string persistedBefore = attribute?.PersistedValueAsString();
            bool accepted = base.SetAttributeValue(attributeId, attributeValue, persistedValueChanged);
            if (accepted && (before != attribute.AsString() || persistedBefore != attribute.PersistedValueAsString()))
            {
                this.NotifyAttributeChanged(attributeId);
            }
            return accepted;
        }

        public virtual bool IsAttributeModified(string attributeId)
        {
            return this.GetAttribute(attributeId)?.Modified ?? false;
        }

        /// <summary>Makes newValue the persisted value of a model attribute.</summary>
        public virtual void ApplyAttributeChanges(string attributeId, string newValue)
        {
            this.GetAttribute(attributeId)?.ChangeFromString(this, newValue, true);
        }

        public virtual void ApplyAttributeChanges()
        {
            foreach (IExtendedAttribute attribute in this.GetAttributes().Values)
            {
                attribute.ApplyChanges();
            }
        }

        public virtual void CancelAttributeChanges(string attributeName)
        {
            this.GetAttribute(attributeName)?.CancelChanges();
        }

        public virtual void CancelAttributeChanges()
        {
            foreach (IExtendedAttribute attribute in this.GetAttributes().Values)
            {
                attribute.CancelChanges();
            }
        }

        public virtual bool HasModifiedAttributes()
        {
            foreach (IExtendedAttribute attribute in this.GetAttributes().Values)
            {
                if (attribute.Modified)
                {
                    return true;
                }
            }
            return false;
        }
    }
}
