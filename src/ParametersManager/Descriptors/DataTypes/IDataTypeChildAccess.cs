namespace ParametersManager.Descriptors.DataTypes
{
    using ParametersManager.Valorizations.Attributes;

    /// <summary>
    /// A data type that holds attributes of its own (item values, labels, causes, remedies).
    /// </summary>
    public interface IDataTypeChildAccess
    {
        IAttribute GetInnerAttribute(string attributeId);
    }
}
