namespace ParametersManager.Valorizations.Parameters
{
    /// <summary>
    /// A custom parameter whose attribute changes are applied or cancelled as one.
    /// </summary>
    public interface IPersist
    {
        bool IsAttributeModified(string attributeId);

        void ApplyAttributeChanges(string attributeId, string newValue);

        void ApplyAttributeChanges();

        void CancelAttributeChanges(string attributeName);

        void CancelAttributeChanges();

        bool HasModifiedAttributes();
    }
}
