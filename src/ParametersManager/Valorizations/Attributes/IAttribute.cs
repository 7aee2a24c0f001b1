namespace ParametersManager.Valorizations.Attributes
{
    using ParametersManager.Descriptors.DataTypes;
    using ParametersManager.Valorizations.Attributes.Ranges;

    /// <summary>
    /// Raised when an attribute's value, or its modified state, changes.
    /// </summary>
    public delegate void IAttributeValueChangedHandler(object sender, IAttribute attribute);

    /// <summary>
    /// A typed value of the model. It holds a working value and a persisted one: a change that is
    /// not persisted leaves the attribute Modified until ApplyChanges or CancelChanges.
    /// </summary>
    public interface IAttribute : IElement
    {
        event IAttributeValueChangedHandler ValueChanged;

        IDataType DataType { get; }

        IRange Range { get; }

        /// <summary>True while the working value differs from the persisted value.</summary>
        bool Modified { get; }

        string AsString();

        bool AsBoolean();

        string AsDisplayedValue();

        object AsObject();

        byte[] AsBytes();

        string AsHexString();

        string PersistedValueAsString();

        object PersistedValueAsObject();

        string PersistedValueAsDisplayedValue();

        /// <summary>Hexadecimal text of the persisted value, without leading zeros ("0" for zero).</summary>
        string PersistedValueAsHexString();

        bool ChangeFrom(object sender, object newValue);

        bool ChangeFrom(object sender, object newValue, bool persist);

        bool ChangeFromString(object sender, string newValue);

        bool ChangeFromString(object sender, string newValue, bool persist);

        bool ChangeFromDisplayedString(object sender, string displayedValue);

        bool ChangeFromDisplayedString(object sender, string displayedValue, bool persist);

        bool ApplyChanges();

        bool CancelChanges();

        void UpdateRange(string newRange);

        /// <summary>Gets a property of this attribute (a "PPT#id" child); null if unknown.</summary>
        IAttribute GetProperty(string propertyId);
    }
}
